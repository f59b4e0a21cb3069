/*
 * Settings popup: shows the sound state, switches sound and music together and shows a credits
 * message. Closing goes back one screen with a click sound.
 */
using Dordevel;
using Dordevel.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SettingsPopupController : AbstractPopup
{
    public Text SoundsLabel;

    public override void Show(object[] args)
    {
        base.Show(args);
        SetSoundsLabel();
    }

    public void Close()
    {
        OnBackPressed();
    }

    public override void OnBackPressed()
    {
        ScreenController.GoBack();
        SoundController.Play("click", false, true);
    }

    public void SoundsInfoClick()
    {
        ServiceLocator.Instance.PopupController.Show(
            "<size=22>\"Crinoline Dreams\" Kevin MacLeod (incompetech.com)\n" +
            "Licensed under Creative Commons: By Attribution 3.0 License\n\n" +
            "\"Deuces\" Kevin MacLeod (incompetech.com)\n" +
            "Licensed under Creative Commons: By Attribution 3.0 License\n" +
            "http://creativecommons.org/licenses/by/3.0/</size>");
    }

    public void SoundsClick()
    {
        // Any sound level above 0 turns both off, and 0 turns both on at 1, so music always
        // follows the sound switch.
        var level = SoundController.GetSoundLevel() > 0 ? 0f : 1f;
        SoundController.SetSoundLevel(level);
        SoundController.SetMusicLevel(level);
        SoundController.Play("click", false, true);

        SetSoundsLabel();
    }

    private void SetSoundsLabel()
    {
        // The label reads only the sound level, since music is set alongside it in SoundsClick.
        SoundsLabel.text = SoundController.GetSoundLevel() > 0 ? Localizator.localized("sounds_enabled") : Localizator.localized("sounds_disabled");
    }

    public void MoreGames()
    {
        // Opens a store search link, which needs a store app on the device to handle the market
        // scheme.
        Application.OpenURL("market://search?q=pub:CyteTix");
    }
}
