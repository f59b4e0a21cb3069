/*
 * Shows one node button per child, filled from the level's node list in child order. Hide sets a
 * flag that makes later Init calls do nothing until one passes show = true.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameScreenNodesButton : MonoBehaviour
{
    private bool isHidden;

    public void Init(LevelInfo levelInfo, bool show = false)
    {
        if (show) isHidden = false;
        if (isHidden) return;

        if (levelInfo.Nodes == null)
        {
            this.Hide();
            return;
        }

        int index = 0;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
            // Children past the end of Nodes get null, and NodeButtonController hides itself on
            // null.
            child.GetComponent<NodeButtonController>().Init(index < levelInfo.Nodes.Length ? levelInfo.Nodes[index] : null);
            index++;
        }
    }

    public void Hide()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        isHidden = true;
    }
}
