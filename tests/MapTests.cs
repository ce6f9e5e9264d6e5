/*
 * Drives the global map window: which scene Play loads for open, locked and paid levels, which
 * button is selected on start from the saved profile, the scene order after level 9, and the local
 * leaderboard list. Two helpers set profile storage, build or load the map, and return the
 * resulting scene or selected level number.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using Assets.Game.Components;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Example;
using GartaLin.Services;
using Xunit;

namespace GartaLin.Tests
{
    public class MapTests
    {
        /// <summary>
        /// Returns the scene active three seconds after clicking the level button and Play; open
        /// marks the level's key true in profile storage, and fullVersion sets the full_version
        /// preference to 1 or 0.
        /// </summary>
        private static string Play(int level, bool open = true, bool fullVersion = false)
        {
            Game.LoadThroughPreloader(UIGlobalMapWindow.GetMapScene());
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            if (open)
            {
                profile.storage[profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(level))] = true;
            }
            PlayerPrefs.SetInt("full_version", fullVersion ? 1 : 0);
            Host.Click("level" + level);
            Host.Click("Play");
            Host.Wait(3);
            return Engine.ActiveScene;
        }

        private static int SelectedOnStart(int saved, int unlocked, bool moveForward = true)
        {
            Game.Reset();
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            profile.storage["latest_map_button"] = saved;
            profile.storage[profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(unlocked))] = true;
            profile.SetMoveMapForward(moveForward);
            var root = new GameObject("map");
            // The root is built inactive so the window's fields and its 55 buttons, level0 to
            // level54, exist before its enable and start code runs on SetActive(true).
            root.SetActive(false);
            var window = root.AddComponent<UIGlobalMapWindow>();
            window.scrollRect = root.AddComponent<ScrollRect>();
            window.scoreText = root.AddComponent<Text>();
            for (int i = 0; i <= 54; i++)
            {
                var button = new GameObject("level" + i);
                button.transform.SetParent(root.transform);
                button.AddComponent<Button>();
                button.AddComponent<UILevelMapAdvancedButton>();
            }
            root.SetActive(true);
            Host.Step(2);
            // Exactly one button must be selected after two frames, and its levelNum is the
            // answer.
            return root.GetComponentsInChildren<UILevelMapAdvancedButton>().Single(x => x.Selected).levelNum;
        }

        [Fact]
        public void Play_loads_the_level_of_the_clicked_button_once_open_else_the_first_level()
        {
            Assert.Equal("level2", Play(2));
            Assert.Equal("comics1", Play(2, false));
        }

        [Fact]
        public void The_saved_selection_moves_on_past_the_bonus_levels_when_asked_but_not_from_53_and_one_past_the_end_is_the_last()
        {
            // Saved 39 with 44 unlocked moves on to 44; 60 lies beyond the last button and gives
            // 54; 53 stays 53; with moving forward off, 39 is kept.
            Assert.Equal(44, SelectedOnStart(39, 44));
            Assert.Equal(54, SelectedOnStart(60, 54));
            Assert.Equal(53, SelectedOnStart(53, 54));
            Assert.Equal(39, SelectedOnStart(39, 44, false));
        }

        [Fact]
        public void After_level_9_comes_its_comic_then_the_map_then_the_castle()
        {
            Game.Reset();
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            Assert.Equal("comics2", UIGlobalMapWindow.GetNextSceneAfterLevel(9));
            profile.storage["comics2_open"] = true;
            Assert.Equal("map_ce", UIGlobalMapWindow.GetNextSceneAfterLevel(9));
            // An open comic is passed over for map_ce, and a collected piece 0_9 leads on to
            // castle.
            profile.SetPuzzleCollected("0_9");
            Assert.Equal("castle", UIGlobalMapWindow.GetNextSceneAfterLevel(9));
        }

        [Fact]
        public void Level_10_opens_the_purchase_screen_until_the_full_version_is_owned()
        {
            Assert.Equal("appsell", Play(10));
            Assert.Equal("level10", Play(10, fullVersion: true));
        }

        [Fact]
        public void A_level_result_is_listed_with_five_fillers_from_the_gold_time_when_the_leaderboard_opens()
        {
            Game.Load("level1");
            UILeaderboardWindow.sScoreRecord[] scores = null;
            LeaderBoardsService.OnScoresReceive = x => scores = x;
            LeaderBoardsService.LoadScoresAndCheck(1);
            // The fillers are 900 and then 90, 50, 25 and 15 percent of it.
            Assert.Equal(new[] { 900, 810, 450, 225, 135 }, scores.Select(x => x.score));

            uFrameKernel.EventAggregator.Publish(new ScoreData { pointsCount = 500 });
            // The local 500 is placed between 810 and 450, and the 5000 sent for level 2 does not
            // appear in the level 1 list.
            LeaderBoardsService.SendScore(2, 5000);
            Host.Click("leaderboard");
            Assert.Equal("Anna 900\nBoris 810\nlocal 500\nClara 450\nDmitri 225\nElena 135\n", Game.Get<Text>("leaderboard-text").text);
        }
    }
}
