using Dordevel.UI;
using UnityEngine;

public class ParkLevelsScreenController : AbstractScreen
{
    [SerializeField]
    private ParkLevelsListViewController levelsListView;
    [SerializeField]
    private SidePanelController sidePanel;

    public override void Show(object[] args = null)
    {
        base.Show(args);

        var parkInfo = (ParkInfo)args[0];
        ServiceLocator.Instance.FaderController.FadeOut(null);
        levelsListView.Init(parkInfo);
        sidePanel.Init(parkInfo);

        GameAnalytics.Log("screen_park", "name", parkInfo.name);
    }

    public override void OnBackPressed()
    {
        Back();
    }

    public void Back()
    {
        SoundController.Play("click", false, true);
        ScreenController.Show<ParksListScreenController>();
    }
}
