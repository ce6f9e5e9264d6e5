/*
 * Checks tutorial prompts and small UI effects: an object prompt closes when its target is tapped,
 * a new prompt replaces the old one, the Options toggle switches prompts off and on, the goal row
 * shows completion once, a menu hint fades in after a delay, and an image flash runs on its own
 * material. Show starts an OBJECT prompt on the named ResourceMapEntity and returns the service.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Game.Components;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Example;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
    public class TutorialTests
    {
        private static NewTutorialService Show(string name)
        {
            var tutorials = Game.Service<NewTutorialService>();
            tutorials.ShowTutorial(new TutorialTargetResourceMapEntity { target = Game.Get<ResourceMapEntity>(name) }, NewTutorialService.eTutorialType.OBJECT);
            return tutorials;
        }

        [Fact]
        public void Object_tutorial_on_the_rocks_closes_on_a_tap_on_them_not_on_empty_space()
        {
            Game.Load("level1");
            var tutorials = Show("rock");
            var window = tutorials.tutorialWindow.gameObject;
            var console = Console.Out;
            var log = new StringWriter();
            // Console output is redirected to count completion messages and is restored in finally
            // even if an assert fails.
            Console.SetOut(log);
            try
            {
                Host.Tap(100, 100);
                Assert.True(window.activeSelf);
                Game.Tap("rock");
                tutorials.StopTutorial();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.False(window.activeSelf);
            // Two pieces after splitting means ON_TUTORIAL_COMPLETE was written exactly once, so
            // the StopTutorial after the tap adds no second completion.
            Assert.Equal(2, log.ToString().Split("ON_TUTORIAL_COMPLETE").Length);
        }

        [Fact]
        public void A_new_prompt_stops_the_old_one_and_an_object_with_a_task_gets_none()
        {
            Game.Load("level1");
            var hides = Game.Capture<HideOutlineHintCmd>();
            var window = Show("bush").tutorialWindow.gameObject;
            // Tapping the rock while the bush prompt shows leaves the prompt open and gives the
            // rock a task.
            Game.Tap("rock");
            Assert.True(window.activeSelf);
            Show("rock");
            // Showing a prompt for the rock hides the bush outline, and since the rock has a task
            // no window stays open.
            Assert.Same(Game.Get<ResourceMapEntity>("bush"), hides.Last().target);
            Assert.False(window.activeSelf);
        }

        private static void SwitchTutorialsInOptions()
        {
            Host.Click("ui-menu-button");
            Host.Click("Options");
            Host.Click("Tutorials");
            Host.Click("Close");
            Assert.False(Game.Get<UIOptionsWindow>("ui-options").panel.activeSelf);
            Host.Click("Continue");
        }

        [Fact]
        public void No_prompt_shows_once_tutorials_are_switched_off_in_options_until_switched_on()
        {
            Game.Load("level1");
            try
            {
                SwitchTutorialsInOptions();
                Assert.False(Show("rock").tutorialWindow.gameObject.activeSelf);
                SwitchTutorialsInOptions();
                Assert.True(Show("rock").tutorialWindow.gameObject.activeSelf);
            }
            finally
            {
                // OptionsManager.Tutorial is shared state, so it is set back to true for later
                // tests even if an assert fails.
                OptionsManager.Tutorial = true;
            }
        }

        [Fact]
        public void Finishing_the_rocks_completes_the_goal_row_with_its_fx_once()
        {
            Game.Load("level1");
            var fx = Game.Capture<PlayFXCmd>();
            Game.Tap("rock");
            Host.Wait(6);
            var row = Game.Get<UIGoalEntity>("goal-row");
            row.UpdateState();
            Assert.Equal("Clear the rocks: 1/1", row.GetComponentInChildren<Text>().text);
            Assert.True(row.GetComponent<Animator>().GetBool("isComplete"));
            // Exactly one fx-level-target effect is played for the completed goal.
            Assert.Single(fx, x => x.fxName == "fx-level-target");
        }

        [Fact]
        public void Menu_button_hint_fades_in_its_text_after_its_delay_and_hides_on_exit()
        {
            Game.Load("level1");
            var hint = Game.Get<UIHintable>("ui-menu-button");
            Host.Pointer("ui-menu-button", "enter");
            Host.Wait(0.4f);
            Assert.Equal(0, hint.hintGroup.alpha);
            Host.Wait(0.2f);
            Assert.Equal("Pause menu", hint.hintText.text);
            float alpha = hint.hintGroup.alpha;
            Host.Step();
            // At 0.6 seconds the text is set and the alpha is still rising: it must be at least
            // 0.01 and at least 0.01 below the next frame's value.
            Assert.InRange(alpha, 0.01f, hint.hintGroup.alpha - 0.01f);
            Host.Pointer("ui-menu-button", "exit");
            Assert.False(hint.hintGroup.gameObject.activeSelf);
        }

        [Fact]
        public void Flash_raises_Flash_on_the_images_own_material_and_returns_it_to_0()
        {
            Game.Load("level1");
            var flash = Game.Get<UIImageFlash>("flash-image");
            var other = new GameObject("other").AddComponent<UIImageFlash>();
            Host.Click("flash");
            Host.Step(3);
            Assert.True(flash.material.GetFloat("_Flash") > 0);
            // Each UIImageFlash has its own material, so flashing one leaves the other's _Flash at
            // 0; a second later the flashed one is back to 0.
            Assert.Equal(0, other.material.GetFloat("_Flash"));
            Host.Wait(1);
            Assert.Equal(0, flash.material.GetFloat("_Flash"));
        }
    }
}
