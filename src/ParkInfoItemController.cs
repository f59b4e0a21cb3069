/*
 * A park card in the parks list. Init unlocks the park for free once its unlock level is
 * completed, then fills in the title, icon and price. It rechecks the bought state whenever coins
 * change. LocateAt places the card in a horizontal row, and OnClick opens, buys or refuses the
 * park.
 */
using System;
using Dordevel;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ParkInfoItemController : CachedMonoBehavoiur
{
    [SerializeField]
    private Text TitleLabel;
    [SerializeField]
    private Text Price;
    [SerializeField]
    private Image Background;
    [SerializeField]
    private Image CraftIcon;

    private RectTransform rectTransform;

    private ParkInfo parkInfo;
    private Action<ParkInfo> onClick;

    public void Init(ParkInfo parkInfo, Action<ParkInfo> onClick, bool withHighlight = false)
    {
        // Marking the park bought makes the popup and sound happen only on the first Init after
        // the unlock level is done.
        if (parkInfo.OpenAfterLevel != null &&
           parkInfo.OpenAfterLevel.GetSaveInfo().IsCompleted &&
           !parkInfo.GetSaveInfo().IsBuyed)
        {
            parkInfo.GetSaveInfo().IsBuyed = true;
            SoundController.Play("level_completed", false, true);
            ServiceLocator.Instance.PopupController.Show(
                string.Format(Localizator.localized("unlocked_park"), Localizator.localized(parkInfo.Title)));
        }

        this.parkInfo = parkInfo;
        this.onClick = onClick;

        CraftIcon.gameObject.SetActive(parkInfo.IsEditorPark);
        TitleLabel.text = Localizator.localized(parkInfo.Title);
        Background.sprite = parkInfo.IconSprite;

        CheckAndSetBuyedState();
        // Removed again in OnDestroy, since this is a static event that outlives the card.
        PlayerData.OnCoinsChanged += OnCoinsChanged;

        if (withHighlight)
        {
            // Scales between full size and 0.8 forever, back and forth.
            transform.DOScale(Vector3.one * 0.8f, 0.5f).SetLoops(-1, LoopType.Yoyo).Play();
        }
    }

    private void OnDestroy()
    {
        PlayerData.OnCoinsChanged -= OnCoinsChanged;
    }

    private void OnCoinsChanged(long coins)
    {
        CheckAndSetBuyedState();
    }

    private void CheckAndSetBuyedState()
    {
        var buyed = parkInfo.GetSaveInfo().IsBuyed ||
                    parkInfo.Price == 0;
        // The price badge shows only for unbought parks with a price above 0. Price 0 counts as
        // bought, and a negative price hides the badge.
        Price.transform.parent.gameObject.SetActive(!buyed && parkInfo.Price >= 0);
        Price.text = parkInfo.Price.ToString();
    }

    public float LocateAt(int index, Vector2 Offset, RectTransform parent)
    {
        var resScale = Vector3.one;

        GetComponentCached<RectTransform>().SetParent(parent);
        // x = index × 1.05 × width + Offset.x, so width 200, index 2 and offset 10 give 430.
        var x = resScale.x * (index * (GetComponentCached<RectTransform>().sizeDelta.x * 1.05f) + Offset.x);

        GetComponentCached<RectTransform>().anchorMax = new Vector2(0, 0.5f);
        GetComponentCached<RectTransform>().anchorMin = new Vector2(0, 0.5f);
        GetComponentCached<RectTransform>().pivot = new Vector2(0, 0.5f);
        GetComponentCached<RectTransform>().anchoredPosition = new Vector2(x, 0);
        GetComponentCached<RectTransform>().localScale = resScale;

        // Returns the card's right edge, 630 in that example, so the last card gives the row's
        // width.
        return x + GetComponentCached<RectTransform>().sizeDelta.x * resScale.x;
    }

    public void OnClick()
    {
        // Bought or free opens the park. A positive price with enough coins asks to confirm, then
        // pays and opens. A positive price without enough coins refuses, and a negative price
        // shows not available.
        if (parkInfo.GetSaveInfo().IsBuyed || parkInfo.Price == 0)
        {
            onClick(parkInfo);
        }
        else if (parkInfo.Price > 0 && PlayerData.Coins >= parkInfo.Price)
        {
            ServiceLocator.Instance.PopupController.Show(
                Localizator.localized("buy_park"), null, () =>
                {
                    PlayerData.Coins -= parkInfo.Price;
                    parkInfo.GetSaveInfo().IsBuyed = true;
                    onClick(parkInfo);
                    GameAnalytics.Log("park_buyed", "id", parkInfo.name);
                });
        }
        else if (parkInfo.Price > 0)
        {
            ServiceLocator.Instance.PopupController.Show(Localizator.localized("not_enought_money_park"));
        }
        else
        {
            ServiceLocator.Instance.PopupController.Show(Localizator.localized("not_available"));
        }
        SoundController.Play("click", false, true);
    }
}
