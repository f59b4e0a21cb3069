/*
 * Builds a horizontal row of park cards, one per park, replacing any earlier ones. It sizes the
 * scroll content to the row's width. A card that accepts the tap fades into that park's level
 * screen.
 */
using System.Collections.Generic;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;

public class ParksListViewController : CachedMonoBehavoiur
{
    public Vector2 Offset;
    [SerializeField]
    private ParkInfoItemController prefab;

    private ParkInfo[] parks;
    private readonly List<ParkInfoItemController> generated = new List<ParkInfoItemController>();

    public void Init(ParkInfo[] parks)
    {
        this.parks = parks;
        Generate();
    }

    private void Generate()
    {
        Clear();
        var x = 0f;
        for (int i = 0; i < parks.Length; i++)
        {
            var item = Instantiate(prefab.gameObject).GetComponent<ParkInfoItemController>();
            // Each call returns the card's right edge, so after the loop x is the row width. With
            // no parks it stays 0.
            x = item.LocateAt(i, Offset, GetComponentCached<ScrollRect>().content);
            // Only the first card pulses, and only when the FirstTimeGameLaunch trigger check
            // returns 0.
            item.Init(parks[i], OnClick, i == 0 && PlayerData.CheckTrigger("FirstTimeGameLaunch", 1) == 0);
            generated.Add(item);
        }
        // Only the width changes; the height keeps its layout value.
        GetComponentCached<ScrollRect>().content.sizeDelta = new Vector2(x, GetComponentCached<ScrollRect>().content.sizeDelta.y);
    }

    private void Clear()
    {
        foreach (var item in generated)
        {
            Destroy(item.gameObject);
        }
        generated.Clear();
    }

    public void OnClick(ParkInfo parkInfo)
    {
        ServiceLocator.Instance.FaderController.FadeIn(() =>
        {
            Dordevel.UI.ScreenController.Show<ParkLevelsScreenController>(new object[] { parkInfo });
        }, 0.5f);
    }
}
