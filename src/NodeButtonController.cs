/*
 * Shows one node type's icon and how many are left. With no info it hides itself, and with none
 * left it hides the count and disables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class NodeButtonController : MonoBehaviour
{
    public Text Label;
    public Image Icon;

    public void Init(LevelInfo.RollercoasterNodeCount info)
    {
        gameObject.SetActive(info != null);
        if (info == null) return;

        Icon.sprite = info.Node.GetIcon();

        var shown = info.Count - info.UsedCount > 0;
        Label.transform.parent.gameObject.SetActive(shown);
        GetComponent<Button>().interactable = shown;
        if (shown) Label.text = string.Format("{0}", info.Count - info.UsedCount);
    }
}
