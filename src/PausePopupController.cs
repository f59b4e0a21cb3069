/*
 * Pause form of the settings popup: showing it sets time scale to 0, and closing sets it back to
 * 1. GoMenu closes it and sends the loader back to the level's park.
 */
using Dordevel;
using Dordevel.UI;
using UnityEngine;
using DG.Tweening;

public class PausePopupController : SettingsPopupController
{
    private LevelInfo levelInfo;

    public override void Show(object[] args)
    {
        base.Show(args);
        levelInfo = (LevelInfo)args[0];
        Time.timeScale = 0;
    }

    public void Close()
    {
        OnBackPressed();
    }

    public override void OnBackPressed()
    {
        ScreenController.GoBack();
        SoundController.Play("click", false, true);
        Time.timeScale = 1;
    }

    public void GoMenu()
    {
        this.Close();
        ScreenController.Show<LoaderScreen>(new object[] { levelInfo, false });

        // An interstitial is shown only once game time passes 60 seconds.
        if (Time.time > 60)
        {
            DordevelLocator.getPlugin().ShowInterstitial();
        }
    }
}
