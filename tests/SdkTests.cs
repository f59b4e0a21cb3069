/*
 * Drives the game and its example scenes from end to end: screen navigation and the back key,
 * popups, a timer, element animator hide callbacks, ad network wrappers, analytics lines and the
 * notification scheduled on pause. Most tests send command lines through Game and check the Look
 * output or the captured Log. Others call ScreenController and components directly and move time
 * on with Commands.Wait. The notification tests clear LocalNotification.Scheduled before starting,
 * because the list is reached statically and not through the Game.
 */
using System.Collections.Generic;
using Dordevel;
using Dordevel.UI;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SdkTests
    {
        /// <summary>
        /// Goes from the parks list into the first park and its first level, with waits so each
        /// screen's transition ends before the next click.
        /// </summary>
        static void OpenLevel1(Game game)
        {
            game.Do("click ParkCard1", "wait 1", "click LevelTile1", "wait 2");
        }

        /// <summary>
        /// activeInHierarchy, so a component counts as hidden when any parent is inactive, and not
        /// only when its own object is.
        /// </summary>
        static bool Active(Component c)
        {
            return c.gameObject.activeInHierarchy;
        }

        static List<string> Lines(Game game, string start)
        {
            return game.Log.FindAll(l => l.StartsWith(start));
        }

        /// <summary>The delay that pausing with these coins schedules, -1 for none.</summary>
        static long Delay(Game game, long coins)
        {
            // Coins are set just before pausing, since the delay is worked out from the coins held
            // when the game pauses.
            PlayerData.Coins = coins;
            game.Do("pause");
            var delay = LocalNotification.Scheduled.Count == 1 ? LocalNotification.Scheduled[0].Delay : -1;
            // Resuming empties the schedule, as PauseSchedulesParkNotification checks, so each
            // call starts with no notification pending.
            game.Do("resume");
            return delay;
        }

        [Fact]
        public void PauseSchedulesParkNotification()
        {
            LocalNotification.Scheduled.Clear();
            using (var game = new Game())
            {
                OpenLevel1(game);
                game.Do("click NodeButton1", "click NodeButton1", "click NodeButton1", "wait 1", "click PlayButton", "wait 6");
                // Set after the level has run, so the 10-second delay below comes from exactly
                // these coins.
                PlayerData.Coins = 10;
                game.Do("pause");
                var n = Assert.Single(LocalNotification.Scheduled);
                Assert.Equal(10L, n.Delay);
                Assert.Equal("You have enough coins!", n.Title);
                game.Do("resume");
                Assert.Empty(LocalNotification.Scheduled);
            }
        }

        [Fact]
        public void AnalyticsWritesEvents()
        {
            using (var game = new Game())
            {
                OpenLevel1(game);
                // Analytics events are plain log lines, so they appear in Log without a type
                // prefix.
                Assert.Contains("Amplitude: screen_park {name: Park1}", game.Log);
                Assert.Contains("Amplitude: level_start {id: Level1}", game.Log);
            }
        }

        [Fact]
        public void BackKey()
        {
            using (var game = new Game())
            {
                // First session: back closes a popup, then leaves the park levels screen, and only
                // on the root parks list does it request quitting.
                game.Do("click SettingsButton", "wait 1");
                Assert.Contains("screen SettingsPopup", game.Look());
                game.Do("back", "wait 1");
                var look = game.Look();
                Assert.DoesNotContain("SettingsPopup", look);
                Assert.Contains("screen ParksListScreen", look);
                game.Do("click ParkCard1", "wait 1", "back", "wait 1");
                look = game.Look();
                Assert.Contains("screen ParksListScreen", look);
                Assert.DoesNotContain("ParkLevelsScreen", look);
                Assert.False(Engine.QuitRequested);
                game.Do("back");
                Assert.True(Engine.QuitRequested);
                Assert.Contains("Application.Quit", game.Log);
            }
            using (var game = new Game())
            {
                // Second session: in a level, back opens the pause popup and a second back closes
                // it, without quitting.
                OpenLevel1(game);
                game.Do("back", "wait 1");
                Assert.Contains("screen PausePopup", game.Look());
                game.Do("back", "wait 1");
                var look = game.Look();
                Assert.DoesNotContain("PausePopup", look);
                Assert.Contains("screen GameScreen", look);
                Assert.False(Engine.QuitRequested);
            }
            // Third session: on the example's main menu, the first back already requests quitting.
            using (var game = new Game(true))
            {
                game.Do("back");
                Assert.True(Engine.QuitRequested);
                Assert.Contains("Application.Quit", game.Log);
            }
        }

        [Fact]
        public void ScreensExample()
        {
            using (var game = new Game(true))
            {
                var look = game.Look();
                Assert.Contains("screen MainMenuScreen", look);
                Assert.Contains("screen SuperButton", look);
                game.Do("click PopupButton", "wait 1");
                look = game.Look();
                Assert.Contains("screen MainMenuScreen", look);
                Assert.Contains("screen PopupExample", look);
                game.Do("back", "wait 1");
                Assert.DoesNotContain("PopupExample", game.Look());
                game.Do("click NextButton", "wait 1");
                look = game.Look();
                Assert.Contains("screen SecondScreen", look);
                Assert.DoesNotContain("MainMenuScreen", look);
                game.Do("click NextButton", "wait 1");
                Assert.Contains("screen ThirdScreen", game.Look());
                // Reaching the third screen also switches the active scene.
                Assert.Equal("ExampleScene2", SceneManager.GetActiveScene().name);
                game.Do("click NextButton", "wait 1");
                // The fourth screen receives an argument on being shown and logs it, and the third
                // screen is hidden while it is open.
                Assert.Contains("ForthScreen says: This is argument!", game.Log);
                Assert.DoesNotContain("ThirdScreen", game.Look());
                // Back returns to the third screen, which shows that it was kept rather than
                // destroyed.
                game.Do("back", "wait 1");
                look = game.Look();
                Assert.Contains("screen ThirdScreen", look);
                Assert.DoesNotContain("ForthScreen", look);
                // Two more Next clicks loop back to the main menu and its panel in the first
                // example scene.
                game.Do("click NextButton", "wait 1", "click NextButton", "wait 1");
                look = game.Look();
                Assert.Contains("screen MainMenuScreen", look);
                Assert.Contains("screen SuperButton", look);
                Assert.Equal("ExampleScene", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void TimerExample()
        {
            using (var game = new Game(true))
            {
                game.Do("click TimerButton", "wait 1", "click TimerButton", "wait 3.5");
                // After 3.5 seconds of waiting the timer has not stopped yet, and it has stopped
                // after one more second.
                Assert.Empty(Lines(game, "Timer stop"));
                game.Do("wait 1");
                Assert.Single(Lines(game, "Timer stop"));
                var ticks = Lines(game, "Left: ");
                // A range rather than an exact count, allowing for the frame steps by which
                // waiting advances time.
                Assert.InRange(ticks.Count, 140, 150);
                // The stop message is logged after the last tick.
                Assert.True(game.Log.IndexOf("Timer stop") > game.Log.LastIndexOf(ticks[ticks.Count - 1]));
            }
        }

        [Fact]
        public void AdNetworks()
        {
            using (var game = new Game())
            {
                var admob = NetworksFactory.GetWrapperFor(AdNetwork.Admob);
                // The factory hands back one cached wrapper per network, and a different one for
                // another network.
                Assert.Same(admob, NetworksFactory.GetWrapperFor(AdNetwork.Admob));
                Assert.NotSame(admob, NetworksFactory.GetWrapperFor(AdNetwork.DordevelAds));
                Assert.Same(admob, admob.GetRewarded());
                // The native object behind the Admob wrapper is a dummy, which reports a rewarded
                // video as not watched.
                var dummy = Assert.IsType<DummyNetwork>(admob.GetNative());
                bool? watched = null;
                dummy.ShowRewardedVideoAd(w => watched = w);
                Assert.False(watched);
                var plugin = DordevelLocator.getPlugin();
                // The plugin from the locator, by contrast, has a rewarded video loaded and
                // reports it as watched.
                Assert.True(plugin.IsRewardedVideoLoaded);
                plugin.ShowInterstitial();
                plugin.ShowRewardedVideoAd(w => watched = w);
                Assert.True(watched);
                Assert.Contains("AdmobNetwork: interstitial shown", game.Log);
                Assert.Contains("AdmobNetwork: rewarded video watched", game.Log);
            }
        }

        /// <summary>Without ShowNextAfterAnimation the hide callback fires inside Hide; with it, once the animation ends.</summary>
        [Fact]
        public void HideCallbackTiming()
        {
            using (var game = new Game())
            {
                // Runs all four combinations of the ShowNextAfterAnimation flag and the two hide
                // types.
                foreach (var after in new[] { false, true })
                foreach (var type in new[] { ElementAnimator.HideSideType.Alpha, ElementAnimator.HideSideType.Scale })
                {
                    var a = new GameObject("Animated").AddComponent<ElementAnimator>();
                    a.ShowType = a.HideType = type;
                    a.ShowTime = 0.3f;
                    a.Init(after);
                    a.Show();
                    // Half a second is more than ShowTime, so the show animation has finished
                    // before Hide is called.
                    game.Commands.Wait(0.5f);
                    var calls = 0;
                    a.Hide(() => calls++);
                    Assert.Equal(after ? 0 : 1, calls);
                    game.Commands.Wait(0.1f);
                    // 0.1 seconds in, the deferred callback still has not run and the object stays
                    // active until the hide animation ends.
                    Assert.Equal(after ? 0 : 1, calls);
                    Assert.True(a.gameObject.activeSelf);
                    // By now both modes have called back exactly once and deactivated the object.
                    game.Commands.Wait(0.5f);
                    Assert.Equal(1, calls);
                    Assert.False(a.gameObject.activeSelf);
                }
            }
        }

        [Fact]
        public void PopupPanelAndBackRules()
        {
            using (var game = new Game(true))
            {
                var menu = Object.FindObjectOfType<MainMenuScreen>();
                var panel = Object.FindObjectOfType<SuperButton>();
                var shows = 0;
                // Counts each time the menu starts a show animation, to find out whether going
                // back shows the menu again.
                menu.GetComponent<ElementAnimator>().OnStartShow = () => shows++;
                ScreenController.Show<PopupExample>();
                game.Commands.Wait(1);
                var popup = Object.FindObjectOfType<PopupExample>();
                // A popup opens over the menu and its panel without hiding them.
                Assert.True(Active(menu) && Active(panel) && Active(popup));
                ScreenController.GoBack();
                game.Commands.Wait(1);
                Assert.False(Active(popup));
                Assert.True(Active(menu));
                // Closing the popup leaves the menu as it was, so no show animation runs.
                Assert.Equal(0, shows);

                ScreenController.Show<SecondScreen>();
                game.Commands.Wait(1);
                // A full screen hides both the menu and its panel, and going back shows them again
                // with an animation.
                Assert.False(Active(menu) || Active(panel));
                ScreenController.GoBack();
                game.Commands.Wait(1);
                Assert.True(Active(menu) && Active(panel));
                Assert.NotEqual(0, shows);

                ScreenController.Show<PopupExample>();
                game.Commands.Wait(1);
                ScreenController.Show<SecondScreen>();
                game.Commands.Wait(1);
                // Opening a screen from a popup hides the popup as well as the menu.
                Assert.False(Active(menu) || Active(popup));
                ScreenController.GoBack();
                game.Commands.Wait(1);
                Assert.True(Active(menu));
                // Back from that screen skips the popup and returns to the menu.
                // FindObjectsOfType(true) includes inactive objects, so the hidden SecondScreen
                // can still be found.
                Assert.False(Active(popup) || Active(Object.FindObjectsOfType<SecondScreen>(true)[0]));
            }
        }

        /// <summary>(price - coins) / all parks' coins per second, rounded, for the first unbought, priced, unlocked park only.</summary>
        [Fact]
        public void NotificationSeconds()
        {
            LocalNotification.Scheduled.Clear();
            using (var game = new Game())
            {
                var parks = World.Parks;
                // Completing the first level of the first two parks sets up the earning rate that
                // the delays below are divided by.
                parks[0].Levels[0].GetSaveInfo().IsCompleted = true;
                parks[1].Levels[0].GetSaveInfo().IsCompleted = true;
                // With 2 coins a 4-second delay is scheduled, and with 30 coins none is scheduled.
                Assert.Equal(4, Delay(game, 2));
                Assert.Equal(-1, Delay(game, 30));
                parks[2].Price = 100;
                // Raising the third park's price changes nothing while the second park is still
                // the first one unbought.
                Assert.Equal(-1, Delay(game, 40));
                parks[1].GetSaveInfo().IsBuyed = true;
                // Once the second park is bought, the third park is chosen: its 60 missing coins
                // divided by the combined rate round to 9 seconds.
                Assert.Equal(9, Delay(game, 40));
                parks[0].Levels[0].GetSaveInfo().IsCompleted = false;
                // With the first park's first level no longer completed, the same coins and prices
                // schedule nothing.
                Assert.Equal(-1, Delay(game, 40));
            }
        }
    }
}
