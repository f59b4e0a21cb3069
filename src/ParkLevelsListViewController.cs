/*
 * Builds the level grid for one park. Init sets the background and regenerates, destroying earlier
 * tiles and creating one tile per level. Tapping a tile fades out and opens the loader screen with
 * that level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParkLevelsListViewController : CachedMonoBehavoiur
{
    [SerializeField]
    private LevelInfoItemViewController prefab;
    [SerializeField]
    private Image background;

    private ParkInfo parkInfo;
    /// <summary>
    /// Tiles per row: with 3, index 4 goes to column 1, row 1.
    /// </summary>
    public int LevelsInColumn = 3;
    private readonly List<LevelInfoItemViewController> generated = new List<LevelInfoItemViewController>();

    public void Init(ParkInfo parkInfo)
    {
        this.parkInfo = parkInfo;
        background.sprite = parkInfo.BackgroundSprite;
        Generate();
    }

    private void Generate()
    {
        Clear();
        var lastLocatedSize = Vector2.zero;
        var levels = parkInfo.Levels;
        for (int i = 0; i < levels.Length; i++)
        {
            var item = Instantiate(prefab.gameObject).GetComponent<LevelInfoItemViewController>();
            // Max keeps the largest far corner over all tiles, which is not the last tile when the
            // last row is short.
            lastLocatedSize = Vector2.Max(lastLocatedSize, item.LocateAt(
                i % LevelsInColumn, 
                i / LevelsInColumn, 
                GetComponentCached<ScrollRect>().content));
            item.Init(levels[i], OnClick, i);
            generated.Add(item);
        }
        // The largest corner of all tiles gives the size; 100 extra pixels leave room at the
        // bottom. With no levels the content is 100 high.
        GetComponentCached<ScrollRect>().content.sizeDelta = lastLocatedSize + new Vector2(0, 100);
    }

    private void Clear()
    {
        foreach (var item in generated)
        {
            Destroy(item.gameObject);
        }
        generated.Clear();
    }

    public void OnClick(LevelInfo levelInfo)
    {
        // The loader screen is shown from the callback passed to FadeIn, not at once.
        ServiceLocator.Instance.FaderController.FadeIn(() =>
        {
            Dordevel.UI.ScreenController.Show<LoaderScreen>(new object[] { levelInfo });
        }, 0.5f);
    }
}
