/*
 * Picks the next screen from its arguments and swaps the music to match. With no args it goes to
 * the parks list, and with a level plus false it goes to that level's park. Any other args load
 * the game screen in the level's scene.
 */
using Dordevel.UI;
using DG.Tweening;
using UnityEngine;

public class LoaderScreen : AbstractScreen
{
    public override void Show(object[] args = null)
    {
        base.Show(args);

        if (args == null)
        {
            SoundController.Stop("gameMusic");
            SoundController.Play("menuMusic", true, false);
            ScreenController.Show<ParksListScreenController>(null, "Menu");
            return;
        }

        var levelInfo = (LevelInfo)args[0];
        // A missing second argument, or true, falls through to the game.
        if (args.Length > 1 && ((bool)args[1]) == false)
        {
            SoundController.Stop("gameMusic");
            SoundController.Play("menuMusic", true, false);
            ScreenController.Show<ParkLevelsScreenController>(
                new object[] { 
                    levelInfo.ParkInfo 
            },
            "Menu");
            return;
        }

        SoundController.Stop("menuMusic");
        SoundController.Play("gameMusic", true, false);

        ScreenController.Show<GameScreenController>(args, levelInfo.SceneName);
    }
}
