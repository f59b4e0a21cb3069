using Dordevel;
using Dordevel.UI;
using UnityEngine;

/// <summary>
/// The level's screen: piece buttons, hint, tips, messages and the editor buttons.
/// </summary>
public class GameScreenController : AbstractScreen
{
    [SerializeField]
    private GameScreenNodesButton nodesButton;
    [SerializeField]
    private HintButtonController hintButton;
    [SerializeField]
    private GameScreenTutorController tutorial;
    [SerializeField]
    private MessageController message;
    [SerializeField]
    private View.FireworksUI fireworks;
    [SerializeField]
    private SwipeDetector swipeDetector;
    [SerializeField]
    private GameObject editorButtons;

    private LevelController levelController;
    private LevelInfo levelInfo;
    private TrolleyController trolley;
    private bool isNodePlaced;
    private bool isCameraMoved;

    public override void Show(object[] args = null)
    {
        Show((LevelInfo)args[0]);
    }

    public void Show(LevelInfo levelInfo)
    {
        base.Show(new object[] { levelInfo });
        this.levelInfo = levelInfo;

        // The buttons and the tip come first: a saved track rebuilt by Init may connect and hide
        // them again.
        nodesButton.Init(levelInfo, true);
        tutorial.ShowNodeTip();
        editorButtons.SetActive(levelInfo.IsInGameEditorLevel);

        levelController = FindObjectOfType<LevelController>();
        levelController.Init(this, levelInfo);
        Refresh();

        ServiceLocator.Instance.FaderController.FadeOut(null);
    }

    public override void OnBackPressed()
    {
        OnPauseButton();
    }

    public void ConnectWithGameObjects(CameraController camera, TrolleyController trolley)
    {
        swipeDetector.Init(camera);
        this.trolley = trolley;
        trolley.GetCamera().SetCameraEnabled(false);
    }

    public void ShowMessage(string text, bool fast)
    {
        message.Show(text, fast);
    }

    public void OnLevelConnected()
    {
        nodesButton.Hide();
        tutorial.CancelNodeTip();
        tutorial.ShowPlayTip();
    }

    public void ResetControls()
    {
        nodesButton.Init(levelInfo, true);
        tutorial.CancelPlayTip();
    }

    public void OnTrolleyFails()
    {
        message.Show(Localizator.localized("trolley_failed"), true);
        tutorial.ShowDestroyTip();
    }

    public void OnSucceed(int stars)
    {
        message.Show(Localizator.localized("level_completed"), false, stars);
        fireworks.Show();
        SoundController.Play("level_completed", false, true);
    }

    public void OnCameraMoved()
    {
        isCameraMoved = true;
        tutorial.CancelCameraTip();
    }

    public void OnNodeButton(int i)
    {
        SoundController.Play("click", false, true);
        levelController.OnNodeCreate(levelInfo.Nodes[i].Node);
        if (!isNodePlaced)
        {
            isNodePlaced = true;
            tutorial.CancelNodeTip();
            if (!isCameraMoved)
            {
                tutorial.ShowCameraTip();
            }
        }
        Refresh();
    }

    public void OnRemoveLastButton()
    {
        SoundController.Play("click", false, true);
        levelController.OnRemoveLast();
        Refresh();
    }

    public void OnDestroyButton()
    {
        SoundController.Play("click", false, true);
        levelController.OnDestroyButton();
        tutorial.CancelDestroyTip();
        Refresh();
    }

    public void OnPlayButton()
    {
        SoundController.Play("click", false, true);
        levelController.OnPlay();
        tutorial.CancelPlayTip();
        Refresh();
    }

    public void OnHintButton()
    {
        SoundController.Play("click", false, true);
        if (PlayerData.HintsCount > 0)
        {
            PlayerData.HintsCount--;
            levelController.MakeHint();
        }
        else
        {
            GameAnalytics.Log("video_watch", "type", "hint", "level", levelInfo.name);
            DordevelLocator.getPlugin().ShowRewardedVideoAd(
                result =>
                {
                    if (result)
                    {
                        levelController.MakeHint();
                        Refresh();
                    }
                });
        }
        Refresh();
    }

    public void OnPauseButton()
    {
        SoundController.Play("click", false, true);
        ScreenController.Show<PausePopupController>(new object[] { levelInfo });
    }

    public void OnTrolleyCameraButton()
    {
        SoundController.Play("click", false, true);
        var camera = trolley.GetCamera();
        camera.SetCameraEnabled(!camera.IsCameraEnabled());
    }

    public void OnSetEndStationButton()
    {
        SoundController.Play("click", false, true);
        levelController.SetEndStation();
        Refresh();
    }

    public void OnSaveLevelButton()
    {
        SoundController.Play("click", false, true);
        levelController.SaveLevelToPark();
        Refresh();
    }

    private void Refresh()
    {
        nodesButton.Init(levelInfo);
        hintButton.Init(levelController, levelInfo, tutorial);
    }
}
