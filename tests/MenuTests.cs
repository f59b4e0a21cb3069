/*
 * Tests of the menu flow and of track building. Each test drives a Game with text commands and
 * checks the look text, the log and PlayerData. Progress that a test needs is written straight
 * into the save, through Done or by setting IsBuyed, rather than played through, and Restart makes
 * a fresh menu read that state. MinScale and Shown read what a single look does not give: whether
 * a card's scale changes over time, and the coin number on screen as a long. PlacementRules also
 * calls LevelController.OnNodeCreate directly to test limits that the buttons would hide.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Dordevel;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The parks list, buying, park levels, doubler, income, opening a level and building the track.</summary>
    public class MenuTests
    {
        static LevelController Level { get { return Object.FindObjectOfType<LevelController>(); } }

        /// <summary>
        /// Counts only active objects of type T.
        /// </summary>
        static int Count<T>() where T : Object { return Object.FindObjectsOfType<T>().Length; }

        static int Pieces()
        {
            // Only RollercoasterNodes tagged "node" are counted. Other RollercoasterNode objects
            // in the scene are left out.
            return Object.FindObjectsOfType<RollercoasterNode>().Count(n => n.CompareTag("node"));
        }

        static void Done(string level, int stars = 0)
        {
            // Changes the save entry in place without playing the level. The star count defaults
            // to 0.
            var save = PlayerData.GetLevelSaveInfo(level);
            save.IsCompleted = true;
            save.StarsCount = stars;
        }

        static string Open(Game g, int park, int level)
        {
            return g.Do("click ParkCard" + park, "wait 1", "click LevelTile" + level, "wait 2", "look");
        }

        static float MinScale(Game g, string card)
        {
            // Starts at 1 and keeps the smallest x scale seen over 15 samples, one every 0.1 s, so
            // 1.5 s in all. A result of exactly 1 means the card never shrank during that time.
            var min = 1f;
            for (int i = 0; i < 15; i++)
            {
                g.Do("wait 0.1");
                min = Math.Min(min, Commands.Find(card).transform.localScale.x);
            }
            return min;
        }

        static long Shown(Game g)
        {
            // Takes the digits inside the CoinsValue text. If the text is missing, the group is
            // empty and long.Parse throws.
            return long.Parse(Regex.Match(g.Look(), "CoinsValue \"(\\d+)\"").Groups[1].Value);
        }

        [Fact]
        public void ParksList()
        {
            using (var g = new Game())
            {
                var look = g.Look();
                Assert.Contains("button ParkCard1 \"Green Hills\" clickable", look);
                Assert.Contains("button ParkCard2 \"Sunny Coast | 30\" clickable", look);
                Assert.Contains("button ParkCard3 \"My Levels | [editor]\" clickable", look);
                // Before Level1 is done, the first card's scale drops below 0.9 at some point
                // while the second card's never changes. After Done and a restart, the first card
                // stops changing too.
                Assert.True(MinScale(g, "ParkCard1") < 0.9f);
                Assert.Equal(1f, MinScale(g, "ParkCard2"));
                Done("Level1");
                g.Restart();
                Assert.Equal(1f, MinScale(g, "ParkCard1"));
                Assert.Contains("text Message \"Park My Levels is unlocked!\"", g.Look());
                Assert.Contains("Sound: play level_completed", g.Log);
                Assert.Contains("text Title \"My Levels\"", g.Do("click OkButton", "click ParkCard3", "wait 1", "look"));
                g.Restart();
                // The unlock message is shown once: after it has been closed, a later restart no
                // longer shows it.
                Assert.DoesNotContain("unlocked", g.Look());
            }
        }

        [Fact]
        public void BuyPark()
        {
            using (var g = new Game())
            {
                // With 0 coins the popup only informs and offers no CancelButton. The editor park
                // shows a different refusal.
                Assert.Contains("\"Not enough coins to buy this park\"", g.Do("click ParkCard2", "look"));
                Assert.DoesNotContain("CancelButton", g.Look());
                Assert.Contains("\"This park is not available yet\"", g.Do("click OkButton", "click ParkCard3", "look"));
                PlayerData.Coins = 100;
                var look = g.Do("click OkButton", "click ParkCard2", "look");
                Assert.Contains("text Message \"Buy this park?\"", look);
                Assert.Contains("button CancelButton", look);
                look = g.Do("click CancelButton", "wait 1", "look");
                Assert.Contains("screen ParksListScreen", look);
                Assert.DoesNotContain("Popup", look);
                Assert.Equal(100, PlayerData.Coins);
                Assert.False(PlayerData.GetParkSaveInfo("Park2").IsBuyed);
                look = g.Do("click ParkCard2", "click OkButton", "wait 1", "look");
                // Buying the park takes the 30 coins shown on its card, from 100 down to 70, and
                // moves straight to its level screen.
                Assert.Equal(70, PlayerData.Coins);
                Assert.True(PlayerData.GetParkSaveInfo("Park2").IsBuyed);
                Assert.Contains("screen ParkLevelsScreen", look);
                Assert.Contains("text Title \"Sunny Coast\"", look);
                Assert.Contains("Amplitude: park_buyed {id: Park2}", g.Log);
            }
        }

        [Fact]
        public void ParkLevels()
        {
            using (var g = new Game())
            {
                Done("Level1", 2);
                var look = g.Do("click ParkCard1", "wait 1", "look");
                Assert.Contains("button LevelTile1 \"1 | * | *\" clickable", look);
                Assert.Contains("button LevelTile2 \"2\" clickable", look);
                // With only Level1 done, tile 2 is open and tile 3 is not. Clicking the closed
                // tile leaves the screen unchanged.
                Assert.Contains("button LevelTile3 \"3\" not clickable", look);
                Assert.Contains("text Title \"Green Hills\"", look);
                Assert.Contains("text CoinsPerSecond \"2 coins per second\"", look);
                Assert.Contains("button VideoOfferButton \"Watch a video: x1.5 coins for 4 hours\" clickable", look);
                Assert.Contains("screen ParkLevelsScreen", g.Do("click LevelTile3", "wait 2", "look"));
                look = g.Do("click BackButton", "wait 1", "look");
                Assert.Contains("screen ParksListScreen", look);
                Assert.DoesNotContain("ParkLevelsScreen", look);
                // Hidden to the right: the panel's left edge is past the 1920 wide canvas.
                var moving = (RectTransform)Object.FindObjectsOfType<ParkLevelsScreenController>(true)[0].transform.GetChild(0);
                Assert.True(moving.position.x - moving.rect.width * moving.pivot.x >= 1920);
            }
        }

        [Fact]
        public void Doubler()
        {
            using (var g = new Game())
            {
                Done("Level1");
                var look = g.Do("click ParkCard1", "wait 1", "click VideoOfferButton", "wait 1", "look");
                Assert.Contains("AdmobNetwork: rewarded video watched", g.Log);
                // The video raises the income by half, from 2 to 3 coins per second, and shows the
                // rate in colour.
                Assert.Contains("text CoinsPerSecond \"<color=#8BFF95FF>3 coins per second</color>\"", look);
                // The timer starts from the 4 hour span. Matching only "03:59:5" lets it show
                // anywhere from 50 to 59 seconds.
                Assert.Contains("text DoublerTimer \"x1.5 for 03:59:5", look);
                Assert.DoesNotContain("VideoOfferButton", look);
                var coins = PlayerData.Coins;
                g.Do("wait 10");
                // Ten seconds at 3 coins per second is about 30 coins, with one coin of slack
                // either way.
                Assert.InRange(PlayerData.Coins - coins, 29, 31);
            }
        }

        [Fact]
        public void Income()
        {
            using (var g = new Game())
            {
                Done("Level1");
                g.Do("wait 5");
                // Five seconds at 2 coins per second is about 10 coins, and the screen shows the
                // exact value.
                Assert.InRange(PlayerData.Coins, 9, 11);
                Assert.Equal(PlayerData.Coins, Shown(g));
                PlayerData.Coins += 1000;
                g.Do("wait 0.2");
                // 0.2 s after a jump of 1000 coins, the shown number has moved toward the new
                // total but has not reached it, landing between 10 and 990 below it.
                Assert.InRange(Shown(g), PlayerData.Coins - 990, PlayerData.Coins - 10);
                g.Do("wait 1", "pause");
                var coins = PlayerData.Coins;
                // The app is killed after its pause save, 100 seconds earlier.
                Object.FindObjectOfType<GameSaverController>().gameObject.SetActive(false);
                var json = PlayerPrefs.GetString("PlayerData");
                // Subtracts 100 from the number after "SaveTime":, for example 5000 becomes 4900,
                // so the next launch sees a save made 100 seconds earlier.
                PlayerPrefs.SetString("PlayerData", Regex.Replace(json, "\"SaveTime\":(\\d+)", m => "\"SaveTime\":" + (long.Parse(m.Groups[1].Value) - 100)));
                PlayerPrefs.Save();
                g.Restart();
                // 100 seconds at 2 coins per second gives 200. The upper bound of 203 allows for
                // the time spent running around the edit.
                Assert.InRange(PlayerData.Coins - coins, 200, 203);
                Assert.Equal(PlayerData.Coins, Shown(g));
            }
        }

        [Fact]
        public void OpenLevel()
        {
            using (var g = new Game())
            {
                var look = Open(g, 1, 1);
                Assert.Contains("screen GameScreen", look);
                // Level1 offers 4 straights on NodeButton1 and 1 turn on NodeButton2, and no third
                // kind of piece.
                Assert.Contains("button NodeButton1 \"4\" clickable", look);
                Assert.Contains("button NodeButton2 \"1\" clickable", look);
                Assert.DoesNotContain("NodeButton3", look);
                Assert.Equal(3, Count<StarController>());
                // The build tip appears once the player has waited 4 s, and it goes away after the
                // first piece is placed.
                Assert.Contains("Tap a piece to build the track", g.Do("wait 4", "look"));
                Assert.DoesNotContain("Tap a piece", g.Do("click NodeButton1", "look"));
                Done("Level1", 3);
                // Saved pieces are replayed when the level is opened: three straights close the
                // track, so no piece buttons are shown.
                PlayerData.GetLevelSaveInfo("Level1").Nodes = new[] { "straight", "straight", "straight" };
                look = g.Do("click PauseButton", "wait 1", "click MenuButton", "wait 3", "click LevelTile1", "wait 2", "look");
                Assert.Equal(3, Level.Nodes.Count);
                Assert.DoesNotContain("NodeButton", look);
                Assert.Contains("The track is connected: tap Play", look);
            }
        }

        [Fact]
        public void BuildTrack()
        {
            using (var g = new Game())
            {
                PlayerData.GetParkSaveInfo("ParkEditor").IsBuyed = true;
                Open(g, 3, 1);
                g.Do("click OkButton", "click NodeButton1", "click NodeButton1", "click NodeButton1", "click NodeButton1");
                Assert.Equal(4, Level.Nodes.Count);
                // A support appears only with the fifth piece and goes away again when that piece
                // is removed.
                Assert.Equal(0, Count<SupportController>());
                var look = g.Do("click NodeButton1", "look");
                Assert.Equal(5, Level.Nodes.Count);
                Assert.Equal(1, Count<SupportController>());
                // The editor starts each piece at 99. Five straights leave 94, and removing one
                // gives it back.
                Assert.Contains("button NodeButton1 \"94\"", look);
                Assert.Contains("button NodeButton2 \"99\"", look);
                var camera = Object.FindObjectOfType<CameraController>().transform;
                // After a piece is placed or removed, the camera sits exactly on the position of
                // the last node.
                Assert.Equal(Level.Nodes.Last.Value.transform.position, camera.position);
                look = g.Do("click RemoveLastButton", "wait 0.1", "look");
                Assert.Equal(4, Level.Nodes.Count);
                Assert.Equal(0, Count<SupportController>());
                Assert.Contains("button NodeButton1 \"95\"", look);
                Assert.Equal(Level.Nodes.Last.Value.transform.position, camera.position);
                look = g.Do("click DestroyButton", "wait 0.1", "look");
                Assert.Empty(Level.Nodes);
                Assert.Equal(0, Pieces());
                Assert.Contains("button NodeButton1 \"99\"", look);
                g.Do("click NodeButton2");
                var turn = Level.Nodes.Last.Value;
                // For a turn, the position at its full length matches the end transform.
                LevelTests.Near(turn.GetEnd().position, turn.GetPositionAt(turn.GetLength()));
            }
        }

        [Fact]
        public void PlacementRules()
        {
            using (var g = new Game())
            {
                var level1 = World.Parks[0].Levels[0];
                Open(g, 1, 1);
                g.Do("click NodeButton2");
                // The only turn is already used, so a direct OnNodeCreate call adds nothing, and
                // the used count stays at 1.
                Level.OnNodeCreate(level1.Nodes[1].Node);
                Assert.Single(Level.Nodes);
                Assert.Equal(1, level1.Nodes[1].UsedCount);
                Assert.Contains("button NodeButton2 \"\" not clickable", g.Look());
                g.Do("click DestroyButton", "click NodeButton1", "click NodeButton1", "click NodeButton1", "click RemoveLastButton");
                // With two straights placed after the removal, a direct call places a third one,
                // and UsedCount follows the number of straights on the track.
                Level.OnNodeCreate(level1.Nodes[0].Node);
                Assert.Equal(3, Level.Nodes.Count);
                Assert.Equal(3, level1.Nodes[0].UsedCount);

                PlayerData.GetParkSaveInfo("ParkEditor").IsBuyed = true;
                g.Do("click PauseButton", "wait 1", "click MenuButton", "wait 3", "click BackButton", "wait 1");
                Open(g, 3, 1);
                // After two NodeButton3 pieces, a straight cannot be placed: the count stays at 2
                // and a message says so.
                var look = g.Do("click OkButton", "click NodeButton3", "click NodeButton3", "wait 0.1", "click NodeButton1", "look");
                Assert.Equal(2, Level.Nodes.Count);
                Assert.Contains("text MessageText \"Unable to place a piece here\"", look);
                // Once the last piece is removed, the straight is accepted, and the track holds 2
                // pieces again.
                g.Do("click RemoveLastButton", "wait 0.1", "click NodeButton1");
                Assert.Equal(2, Level.Nodes.Count);
            }
        }

        [Fact]
        public void Blocks()
        {
            using (var g = new Game())
            {
                // Marking Level2 done unlocks tile 3.
                Done("Level2");
                Open(g, 1, 3);
                // Moved off the block's end, so the track stays open.
                Level.EndNode.transform.root.position = new Vector3(50, 1, 16);
                g.Do("click NodeButton1", "click NodeButton2");
                Assert.Equal(4, Level.Nodes.Count);
                // One straight plus the NodeButton2 piece gives 4 nodes, so that piece adds three
                // nodes, the last of which is pregenerated.
                Assert.True(Level.Nodes.Last.Value.IsPregeneratedNode);
                Assert.Contains("button NodeButton2 \"1\"", g.Look());
                var look = g.Do("click RemoveLastButton", "look");
                // RemoveLastButton takes off all three pregenerated nodes at once and gives the
                // piece back to its counter, from 1 to 2.
                Assert.Single(Level.Nodes);
                Assert.Equal("straight", Level.Nodes.Last.Value.Id);
                Assert.Contains("button NodeButton2 \"2\"", look);
                // Three node-tagged objects remain in the scene although the list holds only the
                // straight.
                Assert.Equal(3, Pieces());
            }
        }

        [Fact]
        public void LabelWithIcon()
        {
            using (var g = new Game())
            {
                // Pairs of expected x values, label first and icon second, one pair per case i. As
                // a worked example, case 0 checks label 0 and icon 25. The second alignment moves
                // both values by 72.5 and the third by 145 from the first.
                var cases = new[] { 0f, 25, 35, 0, 72.5f, 97.5f, 107.5f, 72.5f, 145, 170, 180, 145 };
                for (int i = 0; i < 6; i++)
                {
                    var tag = new GameObject("Tag").AddComponent<RectTransform>();
                    tag.sizeDelta = new Vector2(200, 40);
                    var c = tag.gameObject.AddComponent<CentrifiedLabelWithIcon>();
                    c.Label = new GameObject("Label").AddComponent<RectTransform>().gameObject.AddComponent<Text>();
                    c.Label.text = "abcd";
                    c.Label.fontSize = 10;
                    var icon = new GameObject("Icon").AddComponent<RectTransform>();
                    icon.sizeDelta = new Vector2(30, 30);
                    c.Icon = icon.gameObject.AddComponent<Image>();
                    // i / 2 selects the alignment, so two cases test each alignment. Even i puts
                    // the icon at the right, odd i at the left.
                    c.Alignment = (CentrifiedLabelWithIcon.AlignmentType)(i / 2);
                    c.IconAtRight = i % 2 == 0;
                    // Gives the component a frame to lay out the label and icon before their
                    // positions are read.
                    g.Do("wait 0.1");
                    Assert.Equal(cases[i * 2], c.Label.GetComponent<RectTransform>().anchoredPosition.x);
                    Assert.Equal(cases[i * 2 + 1], icon.anchoredPosition.x);
                }
            }
        }
    }
}
