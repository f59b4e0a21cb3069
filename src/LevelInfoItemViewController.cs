/*
 * One tile in a park's level grid. Init sets its number or plus icon, its stars and whether it can
 * be clicked. LocateAt places it on the grid, and OnClick hands its level to the callback given to
 * Init.
 */
using System;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoItemViewController : CachedMonoBehavoiur
{
    [SerializeField]
    private Text TitleLabel;
    [SerializeField]
    private GameObject PlusIcon;

    private RectTransform rectTransform;
    public GameObject[] Stars;

    private LevelInfo levelInfo;
    private Action<LevelInfo> onClick;

    public void Init(LevelInfo levelInfo, Action<LevelInfo> onClick, int id)
    {
        this.levelInfo = levelInfo;
        this.onClick = onClick;

        GetComponent<Button>().interactable = levelInfo.IsUnlocked();
        
        // An in-game editor level with no title yet shows a plus icon instead of a number.
        if (this.levelInfo.IsInGameEditorLevel == true &&
            string.IsNullOrEmpty(this.levelInfo.CreatedInfo.Title))
        {
            TitleLabel.text = string.Empty;
            PlusIcon.SetActive(true);
        }
        else
        {
            TitleLabel.text = (id + 1).ToString();
            PlusIcon.SetActive(false);
        }
        // Stars below the saved count are on: with StarsCount 2 and three star objects, the first
        // two show.
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].SetActive(i < levelInfo.GetSaveInfo().StarsCount);
        }
    }

    public Vector2 LocateAt(int column, int row, RectTransform parent)
    {
        GetComponentCached<RectTransform>().SetParent(parent);
        // Spacing is 1.4 widths across and 1.2 heights down from the top-left: a 100×80 tile at
        // column 2, row 1 sits at (280, -96).
        var anchoredPosition = new Vector2(column * GetComponentCached<RectTransform>().sizeDelta.x * 1.4f,
                                           -row * GetComponentCached<RectTransform>().sizeDelta.y * 1.2f);
        GetComponentCached<RectTransform>().anchorMax = new Vector2(0, 1);
        GetComponentCached<RectTransform>().anchorMin = new Vector2(0, 1);
        GetComponentCached<RectTransform>().pivot = new Vector2(0, 1);
        GetComponentCached<RectTransform>().anchoredPosition = anchoredPosition;
        GetComponentCached<RectTransform>().localScale = Vector3.one;
        // Returns the tile's far corner, (380, 176) in that example, which the list uses to size
        // its content.
        return new Vector2(Mathf.Abs(anchoredPosition.x), Mathf.Abs(anchoredPosition.y)) + GetComponentCached<RectTransform>().sizeDelta;
    }

    public void OnClick()
    {
        onClick(levelInfo);
        SoundController.Play("click", false, true);
    }
}
