/*
 * Side panel for one park. It shows the title and the coins per second, doubled and green while
 * the doubler runs. It also shows the doubler timer, a coins tip and an offer to watch a rewarded
 * video for the doubler. A finished video activates the doubler and rebuilds the panel by calling
 * Init again.
 */
using Dordevel;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SidePanelController : CachedMonoBehavoiur
{
    [SerializeField]
    private Text label;
    [SerializeField]
    private Text coins;
    [SerializeField]
    private GameObject coinsLabel;
    [SerializeField]
    private Text increaseText;
    [SerializeField]
    private DoublerTimer doublerTimer;
    [SerializeField]
    private CanvasGroup CoinsTip;

    private ParkInfo parkInfo;

    public void Init(ParkInfo parkInfo)
    {
        this.parkInfo = parkInfo;
        this.label.text = Localizator.localized(parkInfo.Title);
        var cps = parkInfo.GetCoinsPerSeconds();
        // With no income the coins line is hidden.
        if (cps > 0)
        {
            this.coinsLabel.SetActive(true);

            if (parkInfo.IsDoublerActivated())
            {
                coins.text = "<color=#8BFF95FF>" +
                    string.Format(Localizator.localized("coins_per_seconds"), Mathf.RoundToInt(cps * Constants.DoublerForParkVideo))
                    + "</color>"
                ;
            }
            else
            {
                coins.text = string.Format(Localizator.localized("coins_per_seconds"), Mathf.RoundToInt(cps));
            }
        }
        else
        {
            this.coinsLabel.SetActive(false);
        }

        // The offer needs a loaded video, no running doubler and more than 1 coin per second. A
        // cps between 0 and 1 shows income but no offer.
        var show = DordevelLocator.getPlugin().IsRewardedVideoLoaded &&
                   !parkInfo.IsDoublerActivated() &&
                   cps > 1;

        increaseText.transform.parent.gameObject.SetActive(show);
        if (show)
        {
            increaseText.text = string.Format(Localizator.localized("increase_hours"), 4);
            var s = DOTween.Sequence();
            s.Append(increaseText.transform.parent.transform.DOScale(Vector3.one * 1.1f, 0.2f).SetDelay(1f));
            s.Append(increaseText.transform.parent.transform.DOScale(Vector3.one, 1f));
            s.Play();

            GameAnalytics.Log("video_offer", "type", "park_doubler");
        }

        if (parkInfo.IsDoublerActivated())
        {
            // Seconds left: start time plus the doubler duration minus now.
            doublerTimer.Init(parkInfo.GetDoublerStartTime() + Constants.TimeToDoubleCoinsAfterVideo - Constants.Timestamp);
        }
        else
        {
            doublerTimer.Hide();
        }

        // The tip fades in after 2 s, gated on cps above 1 and the levelsCoinsTipShown trigger
        // check returning 0.
        if (cps > 1 && PlayerData.CheckTrigger("levelsCoinsTipShown", 1) == 0)
        {
            ShowTip(2f);
        }
        else
        {
            CoinsTip.gameObject.SetActive(false);
        }
    }

    public void ShowTip(float delay)
    {
        CoinsTip.gameObject.SetActive(true);
        CoinsTip.alpha = 0;
        // Fades from 0 to full over one second after the delay.
        CoinsTip.DOFade(1, 1).SetDelay(delay).Play();
    }

    public void ShowTip()
    {
        ShowTip(0);
    }

    public void ShowVideoAdForDoubler()
    {
        GameAnalytics.Log("video_watch", "type", "park_doubler");

        DordevelLocator.getPlugin().ShowRewardedVideoAd(
            result =>
            {
                // On a failed video nothing changes and the offer stays.
                if (result)
                {
                    this.parkInfo.SetDoublerActivated();
                    this.Init(this.parkInfo);
                }
            });
    }
}
