/*
 * End-to-end tests for playing a level. Each test builds a Game and drives it with text commands
 * such as click, wait, drag and look, then checks the returned screen text, the game log, the
 * saved PlayerData, and scene objects found through FindObjectOfType or read as private members by
 * reflection. The helpers build on each other: Open enters a level of the first park, Build places
 * three NodeButton1 pieces, which close the track in Level1, Win adds Play and a wait, and Menu
 * pauses and returns to the level list. PlayerData, World and LevelHintController are static, so
 * tests read and set them directly between commands.
 */
using System.Collections.Generic;
using System.Reflection;
using Dordevel;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Binding flags for reflection on private members. Instance covers the "stars" field and
        /// the OnStarCollected method, and Static covers the "hintNodes" field, which is read with
        /// GetValue(null). Public is not included, so public members are not found through these
        /// flags.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

        /// <summary>
        /// Looked up on every read rather than cached, so after a level is reopened these return
        /// whatever controller is in the scene at that moment (StarFlags relies on this).
        /// </summary>
        static LevelController Level { get { return Object.FindObjectOfType<LevelController>(); } }
        static TrolleyController Trolley { get { return Object.FindObjectOfType<TrolleyController>(); } }

        /// <summary>
        /// Enters level n of park 1, waiting 1 s of game time after the park card and 2 s after the
        /// tile before the caller goes on.
        /// </summary>
        static void Open(Game g, int n)
        {
            g.Do("click ParkCard1", "wait 1", "click LevelTile" + n, "wait 2");
        }

        /// <summary>
        /// Three NodeButton1 clicks are exactly the pieces Level1 needs: ConnectAndPlay checks that
        /// the track reports itself connected afterwards. Returns the look taken after the last
        /// click.
        /// </summary>
        static string Build(Game g)
        {
            return g.Do("click NodeButton1", "click NodeButton1", "click NodeButton1", "look");
        }

        /// <summary>
        /// The 3 s wait after Play is the same span after which ConnectAndPlay sees "Level
        /// completed!", so the level counts as won when this returns.
        /// </summary>
        static void Win(Game g)
        {
            Open(g, 1);
            Build(g);
            g.Do("click PlayButton", "wait 3");
        }

        static string Menu(Game g)
        {
            // Pauses first, because MenuButton is clicked on the pause popup. The 2 s wait lets
            // the level list appear before the look.
            return g.Do("click PauseButton", "click MenuButton", "wait 2", "look");
        }

        /// <summary>
        /// FindObjectsOfType(true) also returns inactive objects, so hidden hint nodes are counted
        /// when active is false. The check uses each node's own activeSelf, not whether it is
        /// active in the hierarchy.
        /// </summary>
        static int Hints(bool active)
        {
            int n = 0;
            foreach (var node in Object.FindObjectsOfType<RollercoasterNode>(true))
            {
                if (node.IsHintNode && node.gameObject.activeSelf == active) n++;
            }
            return n;
        }

        /// <summary>
        /// Only valid after a hint has been placed. On an empty list First is null, and reading
        /// Value then throws.
        /// </summary>
        static RollercoasterNode FirstHint()
        {
            return ((LinkedList<RollercoasterNode>)typeof(LevelHintController).GetField("hintNodes", Any).GetValue(null)).First.Value;
        }

        internal static void Near(Vector3 expected, Vector3 actual)
        {
            // Passes when the two points are less than 0.01 apart. The failure message prints both
            // vectors through Vector3.ToString with two decimals.
            Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
        }

        static void Frame(Game g)
        {
            // Advances exactly one frame. The loops in FlightFailure need this to see the first
            // frame in which a state changes.
            g.Commands.Wait(Commands.FrameTime);
        }

        [Fact]
        public void ConnectAndPlay()
        {
            using (var g = new Game())
            {
                Open(g, 1);
                var look = Build(g);
                // Once the track is connected, every piece button is gone from the screen, not
                // just disabled.
                Assert.DoesNotContain("NodeButton", look);
                Assert.Contains("The track is connected: tap Play", look);
                Assert.Contains("Sound: play connected", g.Log);
                look = g.Do("click PlayButton", "wait 3", "look");
                Assert.Contains("text MessageText \"Level completed!", look);
                Assert.Contains("text Star3 \"*\"", look);
                Assert.NotNull(Commands.Find("Fireworks"));
                Assert.Contains("Sound: play fireworks", g.Log);
                // The win is already saved by the time the check runs: a complete level with all 3
                // stars is recorded.
                var info = PlayerData.GetLevelSaveInfo("Level1");
                Assert.True(info.IsCompleted);
                Assert.Equal(3, info.StarsCount);
                look = Menu(g);
                // Completing Level1 unlocks tile 2 and shows the park's income of 2 coins per
                // second.
                Assert.Contains("button LevelTile2 \"2\" clickable", look);
                Assert.Contains("text CoinsPerSecond \"2 coins per second\"", look);
            }
        }

        [Fact]
        public void FailOffTheTrack()
        {
            using (var g = new Game())
            {
                Open(g, 1);
                var t = Trolley;
                // Only one piece is placed, so the trolley runs off the open end. One second after
                // Play its body has stopped being kinematic, but the fail sound has not played
                // yet.
                g.Do("click NodeButton1", "click PlayButton", "wait 1");
                Assert.False(t.Body.isKinematic);
                Assert.DoesNotContain("Sound: play oops", g.Log);
                var look = g.Do("wait 3", "look");
                Assert.Contains("Sound: play oops", g.Log);
                Assert.Contains("Oops! The trolley flew off the track", look);
                // After the failure the trolley is kinematic again and back at the start of
                // StartNode, so the level can be played again.
                Assert.True(t.Body.isKinematic);
                Near(Level.StartNode.GetPositionAt(0), t.transform.position);
            }
        }

        [Fact]
        public void Hint()
        {
            using (var g = new Game())
            {
                Open(g, 1);
                // The button label carries the hint count. Using one hint drops
                // PlayerData.HintsCount from 3 to 2, shows 3 hint pieces and hides the button.
                Assert.Contains("button HintButton \"Hint | 3\" clickable", g.Look());
                var look = g.Do("click HintButton", "look");
                Assert.Equal(2, PlayerData.HintsCount);
                Assert.Equal(3, Hints(true));
                Assert.DoesNotContain("HintButton", look);
                // Building the correct track removes all shown hints.
                Assert.Contains("text MessageText \"Good!\"", Build(g));
                Assert.Equal(0, Hints(true));
                // With no hints left, a hint click plays a rewarded video and shows the hints
                // without taking a hint from the count, which stays 0.
                PlayerData.HintsCount = 0;
                g.Do("click DestroyButton", "click HintButton");
                Assert.Contains("AdmobNetwork: rewarded video watched", g.Log);
                Assert.Equal(3, Hints(true));
                Assert.Equal(0, PlayerData.HintsCount);
            }
        }

        [Fact]
        public void CameraMoves()
        {
            using (var g = new Game())
            {
                Open(g, 1);
                var c = Object.FindObjectOfType<CameraController>().transform;
                var y = c.position.y;
                var yaw = c.eulerAngles.y;
                g.Do("drag SwipeArea 90 0");
                // Assert.Equal with a precision argument rounds both values to 1 decimal.
                // DeltaAngle makes the check hold even when the yaw crosses 360. A 90 unit
                // horizontal drag turns the camera by 30 degrees.
                Assert.Equal(30, Mathf.DeltaAngle(yaw, c.eulerAngles.y), 1);
                g.Do("drag SwipeArea 0 40");
                // A 40 unit vertical drag raises the camera by 2 without turning it.
                Assert.Equal(y + 2, c.position.y, 2);
                var p = c.position;
                // With the extra argument 2 the drag moves the camera more than 0.5 sideways while
                // its height stays the same.
                g.Do("drag SwipeArea 40 20 2");
                Assert.True((p - c.position).magnitude > 0.5f);
                Assert.Equal(p.y, c.position.y, 2);
                var t = Trolley;
                Build(g);
                g.Do("click PlayButton", "wait 0.5");
                // Half a second after Play the trolley has moved to positive z, and the camera
                // stands exactly on it.
                Assert.True(t.transform.position.z > 0);
                Near(t.transform.position, c.position);
                g.Do("click TrolleyCameraButton");
                // TrolleyCameraButton toggles the trolley camera: the first click turns it on and
                // the second turns it off.
                Assert.True(t.GetCamera().IsCameraEnabled());
                g.Do("click TrolleyCameraButton");
                Assert.False(t.GetCamera().IsCameraEnabled());
            }
        }

        [Fact]
        public void Pause()
        {
            using (var g = new Game())
            {
                Open(g, 1);
                Assert.Contains("screen PausePopup", g.Do("click PauseButton", "look"));
                // Pausing stops game time by setting timeScale to 0. Closing the popup sets it
                // back to 1.
                Assert.Equal(0, Time.timeScale);
                Assert.DoesNotContain("screen PausePopup", g.Do("click CloseButton", "wait 0.5", "look"));
                Assert.Equal(1, Time.timeScale);
                var look = Menu(g);
                Assert.Contains("screen ParkLevelsScreen", look);
                Assert.Contains("text Title \"Green Hills\"", look);
                Assert.DoesNotContain("AdmobNetwork: interstitial shown", g.Log);
                // The interstitial is not shown on the first return to the menu. It appears after
                // a level has been open for 60 s of game time.
                g.Do("click LevelTile1", "wait 60");
                Assert.Contains("screen ParkLevelsScreen", Menu(g));
                Assert.Contains("AdmobNetwork: interstitial shown", g.Log);
            }
        }

        [Fact]
        public void Settings()
        {
            using (var g = new Game())
            {
                Assert.Contains("button SoundsButton \"Sounds: on\"", g.Do("click SettingsButton", "look"));
                Assert.Contains("button SoundsButton \"Sounds: off\"", g.Do("click SoundsButton", "look"));
                AudioSource music = null;
                // This call returns only active sources. If none has a clip named "menuMusic",
                // music stays null and the volume check throws.
                foreach (var s in Object.FindObjectsOfType<AudioSource>())
                {
                    if (s.clip.name == "menuMusic") music = s;
                }
                // The sound toggle drives the music volume between exactly 0 and 1.
                Assert.Equal(0, music.volume);
                Assert.Contains("button SoundsButton \"Sounds: on\"", g.Do("click SoundsButton", "look"));
                Assert.Equal(1, music.volume);
                Assert.Contains("Crinoline Dreams", g.Do("click MusicCreditsButton", "look"));
                g.Do("click MoreGamesButton");
                Assert.Contains("Application.OpenURL: market://search?q=pub:CyteTix", g.Log);
            }
        }

        [Fact]
        public void Editor()
        {
            using (var g = new Game())
            {
                Win(g);
                Menu(g);
                // Winning Level1 unlocks the My Levels park. The message appears when the player
                // goes back to the park list.
                Assert.Contains("Park My Levels is unlocked!", g.Do("click BackButton", "wait 1", "look"));
                // Opens the editor level, closes its first message and places two pieces.
                g.Do("click OkButton", "click ParkCard3", "wait 1", "click LevelTile1", "wait 2", "click OkButton", "click NodeButton1", "click NodeButton2");
                // Remembers the log length so that only the entries written by SetEndStationButton
                // are searched for the interstitial.
                int n = g.Log.Count;
                g.Do("click SetEndStationButton");
                Assert.Contains("AdmobNetwork: interstitial shown", g.Log.GetRange(n, g.Log.Count - n));
                Assert.Contains("text Message \"Level saved\"", g.Do("click SaveLevelButton", "look"));
                var title = PlayerData.CreatedLevels[0].Title;
                // A saved level gets a title starting with the park name "My Levels ".
                Assert.StartsWith("My Levels ", title);
                var look = g.Do("click OkButton", "click PauseButton", "click MenuButton", "wait 2", "look");
                Assert.Contains("button LevelTile1 \"1\" clickable", look);
                // After the saved level, the next tile is a "+" tile for making a new level.
                Assert.Contains("button LevelTile2 \" | +\" clickable", look);
                g.Do("click LevelTile1", "wait 2", "click OkButton");
                // Reopening the saved level rebuilds both of its pieces.
                Assert.Equal(2, Level.Nodes.Count);
                g.Do("click SaveLevelButton");
                // Saving an opened level again updates its entry: the list still has one level
                // with the same title.
                Assert.Single(PlayerData.CreatedLevels);
                Assert.Equal(title, PlayerData.CreatedLevels[0].Title);
            }
        }

        [Fact]
        public void SaveAndRestore()
        {
            using (var g = new Game())
            {
                Win(g);
                Menu(g);
                g.Do("click BackButton", "wait 1");
                PlayerData.HintsCount = 1;
                // Stores 4 under the key "t" and returns the value stored before. The second call
                // at 434 gets back this 4 and stores 5.
                PlayerData.CheckTrigger("t", 4);
                PlayerData.SaveLevel(new LevelInfo.LevelInfoCreated { Title = "T" });
                var coins = PlayerData.Coins;
                // The pause command makes the game save its data before the simulated kill below.
                g.Do("pause");
                // Killed in the background: a new launch without a quit.
                Engine.Reset();
                World.Start(false);
                g.Commands.Wait(0.5f);
                Assert.Equal(1, PlayerData.HintsCount);
                Assert.Equal(4, PlayerData.CheckTrigger("t", 5));
                // Coins may grow between the kill and the new launch, so the check allows up to
                // 1000 more but never fewer.
                Assert.InRange(PlayerData.Coins, coins, coins + 1000);
                Assert.Equal("T", PlayerData.CreatedLevels[0].Title);
                Assert.True(PlayerData.GetParkSaveInfo("ParkEditor").IsBuyed);
                // The won level still shows its three stars on a fresh launch.
                Assert.Contains("button LevelTile1 \"1 | * | * | *\"", g.Do("click ParkCard1", "wait 1", "look"));
                PlayerData.HintsCount = 0;
                // Unlike the kill above, Restart keeps changes made after the last pause: both the
                // 0 hints and the trigger value 5 survive.
                g.Restart();
                Assert.Equal(0, PlayerData.HintsCount);
                Assert.Equal(5, PlayerData.CheckTrigger("t", 0));
            }
        }

        /// <summary>OnStarCollected: flags grow to the highest collected index, the count is rebuilt; collected stars replay as collected.</summary>
        [Fact]
        public void StarFlags()
        {
            using (var g = new Game())
            {
                Open(g, 1);
                var level = Level;
                // The list holds one entry per star of the level, in index order. It is read
                // privately because LevelController gives no other access to it.
                var stars = (List<GameObject>)typeof(LevelController).GetField("stars", Any).GetValue(level);
                var collect = typeof(LevelController).GetMethod("OnStarCollected", Any);
                var info = PlayerData.GetLevelSaveInfo("Level1");
                // Collecting star 1 first makes the flag array exactly two long. Index 0, not
                // collected, stays false.
                collect.Invoke(level, new object[] { stars[1] });
                Assert.Equal(new[] { false, true }, info.StarCollected);
                Assert.Equal(1, info.StarsCount);
                // A repeated star and a GameObject that is not in the list change neither the
                // flags nor the count.
                collect.Invoke(level, new object[] { stars[1] });
                collect.Invoke(level, new object[] { new GameObject("Other") });
                Assert.Equal(new[] { false, true }, info.StarCollected);
                Assert.Equal(1, info.StarsCount);
                collect.Invoke(level, new object[] { stars[2] });
                Assert.Equal(new[] { false, true, true }, info.StarCollected);
                Assert.Equal(2, info.StarsCount);
                var star = stars[0].GetComponent<StarController>();
                // Collect reports true only the first time it is called on a star.
                Assert.True(star.Collect());
                Assert.False(star.Collect());
                // Reopening the level rebuilds the list. Stars 1 and 2, collected through
                // OnStarCollected, come back as null entries. Star 0 was collected only on its
                // controller, so it is still there.
                Menu(g);
                g.Do("click LevelTile1", "wait 2");
                stars = (List<GameObject>)typeof(LevelController).GetField("stars", Any).GetValue(Level);
                Assert.NotNull(stars[0]);
                Assert.Null(stars[1]);
                Assert.Null(stars[2]);
                int collected = 0;
                foreach (var s in Object.FindObjectsOfType<StarController>())
                {
                    if (s.IsCollected) collected++;
                }
                // Two StarControllers in the new scene report IsCollected, which matches the two
                // flags set in the save.
                Assert.Equal(2, collected);
            }
        }

        /// <summary>CreateHint goes on from the last placed piece that matches CorrectWay; "|1" entries give a hidden, uncounted clone.</summary>
        [Fact]
        public void HintWalk()
        {
            using (var g = new Game())
            {
                Open(g, 1);
                var level = Level;
                // One correct straight is placed, so the hint shows the remaining two pieces
                // starting from that piece's end.
                g.Do("click NodeButton1", "click HintButton");
                Assert.Equal(2, Hints(true));
                Near(level.Nodes.First.Value.GetEnd().position, FirstHint().transform.position);
                // Clears the static hint state so that the next HintButton click makes a new hint
                // and does not keep the old one.
                LevelHintController.Reset();
                // A turn does not match the first CorrectWay entry, so the hint ignores it and
                // shows all three pieces from the end of StartNode.
                g.Do("click DestroyButton", "click NodeButton2", "click HintButton");
                Assert.Equal(3, Hints(true));
                Near(level.StartNode.GetEnd().position, FirstHint().transform.position);
                LevelHintController.Reset();
                // This changes the shared level data of World for the rest of the test. The "|1"
                // entry is counted by Hints(false) and not by Hints(true).
                World.Parks[0].Levels[0].CorrectWay = new[] { "straight", "straight|1", "straight", "straight" };
                g.Do("click DestroyButton", "click HintButton");
                Assert.Equal(3, Hints(true));
                Assert.Equal(1, Hints(false));
                LevelHintController.Reset();
                // With two straights placed, the hint goes on from the end of the last node and
                // shows 2 pieces.
                g.Do("click DestroyButton", "click NodeButton1", "click NodeButton1", "click HintButton");
                Assert.Equal(2, Hints(true));
                Near(level.Nodes.Last.Value.GetEnd().position, FirstHint().transform.position);
                LevelHintController.Reset();
                World.Parks[0].Levels[0].CorrectWay = new[] { "straight", "turn", "straight" };
                // Four pieces are placed against a three entry CorrectWay. The hint then shows
                // nothing and logs no exception.
                g.Do("click DestroyButton", "click NodeButton1", "click NodeButton2", "click NodeButton1", "click NodeButton1", "click HintButton");
                Assert.Equal(4, level.Nodes.Count);
                Assert.Equal(0, Hints(true));
                Assert.DoesNotContain(g.Log, l => l.StartsWith("Exception"));
            }
        }

        [Fact]
        public void Triggers()
        {
            using (var g = new Game())
            {
                // A key that has never been stored returns 0. Each call returns the value stored
                // before it and then stores its second argument.
                Assert.Equal(0, PlayerData.CheckTrigger("x", 5));
                Assert.Equal(5, PlayerData.CheckTrigger("x", 7));
            }
        }

        /// <summary>The trolley fails 3 s into a flight (not before), or at once below y -10; never while on the track.</summary>
        [Fact]
        public void FlightFailure()
        {
            using (var g = new Game())
            {
                Open(g, 1);
                var t = Trolley;
                int fails = 0;
                t.OnFailed += () => fails++;
                // The 4 s wait comes before Play. Even 0.3 s after Play the trolley is still
                // kinematic on the track and has not failed.
                g.Do("click NodeButton1", "wait 4", "click PlayButton", "wait 0.3");
                Assert.True(t.Body.isKinematic);
                Assert.Equal(0, fails);
                while (t.Body.isKinematic) Frame(g);
                var start = Time.time;
                while (fails == 0)
                {
                    // Holding the trolley still in the air at y 5, far from the track, each frame
                    // keeps the flight going without letting it fall below -10.
                    t.transform.position = new Vector3(50, 5, 50);
                    t.Body.velocity = Vector3.zero;
                    Frame(g);
                }
                // The failure comes after 3 s and no later than 3.1 s.
                Assert.InRange(Time.time - start, 3f, 3.1f);
                g.Do("click PlayButton");
                while (t.Body.isKinematic) Frame(g);
                start = Time.time;
                // Dropping below y -10 makes it fail in the very next frame, well within 0.1 s.
                t.transform.position = new Vector3(50, -11, 50);
                Frame(g);
                Assert.Equal(2, fails);
                Assert.True(Time.time - start < 0.1f);
            }
        }
    }
}
