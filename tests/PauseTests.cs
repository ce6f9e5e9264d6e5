/*
 * Checks the pause menu: Escape toggles a pause panel that pushes the "pause" input frame, blurs
 * the main camera and mutes the sound manager; Skip unlocks and saves the next map button and
 * loads the next scene; Restart asks first and does nothing on No. AssertPaused checks all four
 * pause effects together, so a partial pause fails.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using uFrame.Kernel;
using Assets.Game.Components;
using GartaLin.Classes;
using GartaLin.Example;
using GartaLin.Services;
using Xunit;

namespace GartaLin.Tests
{
    public class PauseTests
    {
        private static void AssertPaused(bool paused, GameObject panel)
        {
            Assert.Equal(paused, panel.activeSelf);
            Assert.Equal(paused ? "pause" : null, Game.Service<InputService>().GetCurrentFrame());
            Assert.Equal(paused, Camera.main.GetComponent<Blur>().enabled);
            Assert.Equal(paused, GameObject.Find("sound-manager").GetComponent<AudioSource>().mute);
        }

        [Fact]
        public void Skip_level_unlocks_the_next_button_in_the_saved_profile_and_loads_the_next_scene()
        {
            Game.LoadThroughPreloader("level9");

            Host.Click("ui-menu-button");
            Host.Click("Skip");
            Host.Wait(3);

            // The checks run after Game.ForgetProfile, so the unlock and the saved button must
            // hold in the stored profile, not only in memory.
            Game.ForgetProfile();
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            Assert.True(profile.GetStorageObject<bool>(profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(10))));
            Assert.Equal(10, profile.GetStorageInt("latest_map_button"));
            Assert.Equal("comics2", Engine.ActiveScene);
        }

        [Fact]
        public void Escape_toggles_the_panel_only_while_pause_is_the_top_frame_and_Continue_turns_the_sound_back_on()
        {
            Game.Load("level1");
            var panel = Game.Service<PauseService>().btnContinue.transform.parent.gameObject;
            Host.Key(KeyCode.Escape);
            AssertPaused(true, panel);
            Host.Key(KeyCode.Escape);
            AssertPaused(false, panel);

            Host.Key(KeyCode.Escape);
            Game.Service<InputService>().Push("ui-options");
            // With ui-options above pause, Escape leaves the panel open and the options frame on
            // top.
            Host.Key(KeyCode.Escape);
            Assert.True(panel.activeSelf);
            Assert.Equal("ui-options", Game.Service<InputService>().GetCurrentFrame());

            Game.Service<InputService>().Pop();
            // Continue must undo all four effects, including the sound mute.
            Host.Click("Continue");
            AssertPaused(false, panel);
        }

        [Fact]
        public void Answering_no_to_the_restart_prompt_closes_it_and_loads_nothing()
        {
            Game.LoadThroughPreloader("level1");
            var kernel = uFrameKernel.Instance;

            Host.Click("ui-menu-button");
            Host.Click("Restart");
            Assert.Equal("Restart the level?", Game.Get<UnityEngine.UI.Text>("prompt-text").text);
            Host.Click("No");
            Host.Wait(3);

            Assert.Null(GameObject.Find("prompt-panel"));
            // The kernel is still the same instance, so no scene was loaded after No.
            Assert.Same(kernel, uFrameKernel.Instance);
        }

        [Theory]
        [InlineData(39, 44)]
        [InlineData(53, 53)]
        public void Skipping_remaps_the_unlocked_button_past_the_bonus_levels(int level, int button)
        {
            Game.Load("level" + level);

            Game.Service<PauseService>().OnSkipLevel();

            var profile = UserProfileManager.GetInstance().GetCurrentProfile();
            Assert.True(profile.GetStorageObject<bool>(profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(button))));
            Assert.Equal(button, profile.GetStorageInt("latest_map_button"));
        }
    }
}
