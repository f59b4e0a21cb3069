using UnityEngine;
using Dordevel;
using Dordevel.UI;
using GoogleMobileAds.Api;

public class ParksListScreenController : AbstractScreen
{
    [SerializeField]
    private ParksListViewController parksListView;

    public override void Show(object[] args = null)
    {
        base.Show(args);

        ServiceLocator.Instance.FaderController.FadeOut(null);
        parksListView.Init(ServiceLocator.Instance.ResourceLoader.GetParksCollection());

        GameAnalytics.Log("screen_parks");
        SoundController.Stop("gameMusic");
        SoundController.Play("menuMusic", true);
    }

    public override void OnBackPressed()
    {
#if UNITY_ANDROID
        Application.Quit();
#endif
    }

    public void ShowSettings()
    {
        ScreenController.Show<SettingsPopupController>();
        SoundController.Play("click");
    }
}
