/*
 * Decides whether the hint button is visible and pulses it as it appears. The first time it
 * appears, the tutorial hint tip is shown for five seconds. The button shows when the player has
 * hints or a rewarded video is loaded, and the level controller allows a hint.
 */
using System.Collections;
using DG.Tweening;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;

public class HintButtonController : MonoBehaviour
{
    [SerializeField]
    private GameObject hintButton;
    [SerializeField]
    private Text hintButtonCounter;

    /// <summary>
    /// Static, so the tip is shown once per run across all instances and levels.
    /// </summary>
    private static bool hintShown;

    public void Init(LevelController levelController, LevelInfo levelInfo, GameScreenTutorController tutorial)
    {
        var hasVideos = DordevelLocator.getPlugin().IsRewardedVideoLoaded;
        var show = (PlayerData.HintsCount > 0 || hasVideos) &&
                   levelController != null &&
                   levelController.CanMakeHint();

        // Pulses only when the button goes from hidden to shown: three loops of growing to 1.1 and
        // settling back.
        if (show && !hintButton.activeSelf)
        {
            var s = DOTween.Sequence();
            s.Append(hintButton.transform.DOScale(Vector3.one * 1.1f, 0.2f).SetDelay(1f));
            s.Append(hintButton.transform.DOScale(Vector3.one, 1f));
            s.SetLoops(3).Play();
            // With zero hints, show is true only because a video is loaded, so this is logged as a
            // video offer.
            if (PlayerData.HintsCount == 0)
            {
                GameAnalytics.Log("video_offer", "type", "hint", "level", levelInfo.name);
            }
        }

        hintButtonCounter.text = PlayerData.HintsCount.ToString();
        hintButtonCounter.gameObject.SetActive(PlayerData.HintsCount > 0);

        hintButton.SetActive(show);


        if (!hintShown && show)
        {
            hintShown = true;
            tutorial.ShowHintTip();
            StartCoroutine(HideHint(tutorial));
        }
        else if (!show)
        {
            tutorial.CancelHintTip();
        }
    }

    private IEnumerator HideHint(GameScreenTutorController tutorial)
    {
        yield return new WaitForSeconds(5f);
        tutorial.CancelHintTip();
    }
}
