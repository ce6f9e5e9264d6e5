/*
 * Follows PreloaderService through a scene change: fading in, showing a localized hint, unloading
 * the old kernel, filling the progress bar and keeping the panel up at least two seconds, also
 * with Time.timeScale at 0. Further tests cover the main menu language sprite, TR's fallback for
 * missing keys and the credits screen's blocks and delayed close.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using uFrame.Kernel;
using GartaLin.Components;
using GartaLin.Example;
using GartaLin.Services;
using Xunit;

namespace GartaLin.Tests
{
    public class PreloaderTests
    {
        [Fact]
        public void LoadScene_fades_destroys_the_old_kernel_fills_the_bar_and_holds_the_panel_two_seconds()
        {
            Game.LoadThroughPreloader("level1");
            var preloader = PreloaderService.instance.transform;
            var panel = preloader.Find("preloader-panel").gameObject;
            var fader = preloader.Find("preloader-fade").GetComponent<Image>();

            PreloaderService.instance.LoadScene("level2");
            // The hint must be one of the 13 texts for keys ui.preloader.hint.0 to
            // ui.preloader.hint.12.
            var hints = Enumerable.Range(0, 13).Select(n => TR._("ui.preloader.hint." + n));
            Assert.Contains(panel.transform.Find("preloader-hint").GetComponent<Text>().text, hints);
            float cover = 0;
            while (uFrameKernel.IsKernelLoaded)
            {
                // cover keeps the fader alpha from the last frame before the kernel unloads, which
                // must already be fully opaque while level1 is still active.
                cover = fader.color.a;
                Host.Step();
            }
            Assert.Equal(1f, cover);
            Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
            Assert.Equal("level1", Engine.ActiveScene);

            while (Engine.ActiveScene != "level2")
            {
                Host.Step();
            }
            // Timing starts once level2 is active, so the two seconds count from the scene switch
            // to the panel going away.
            float loadStart = Time.realtimeSinceStartup;
            while (panel.activeSelf)
            {
                Host.Step();
            }

            Assert.True(Time.realtimeSinceStartup - loadStart >= 2f);
            Assert.Equal(1f, panel.transform.Find("preloader-progress-front").GetComponent<Image>().fillAmount);
            Assert.True(uFrameKernel.IsKernelLoaded);
            Assert.False(fader.gameObject.activeSelf);
        }

        [Fact]
        public void A_load_started_while_time_stands_still_ends_and_shows_the_cursor()
        {
            Game.LoadThroughPreloader("level1");
            // With time stopped the load must still finish, hide the panel and leave the cursor
            // visible.
            Time.timeScale = 0;
            PreloaderService.instance.LoadScene("level2");
            Host.Wait(6);
            Assert.Equal("level2", Engine.ActiveScene);
            Assert.False(PreloaderService.instance.transform.Find("preloader-panel").gameObject.activeSelf);
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void Main_menu_language_button_shows_the_chosen_languages_sprite()
        {
            Game.Load("mainmenu");
            Assert.Equal("en", Game.Get<Image>("language-button").sprite.name);
        }

        [Fact]
        public void TR_answers_a_missing_key_with_the_key_itself()
        {
            Assert.Equal("Score: {0}", TR._("ui.map.score"));
            Assert.Equal("ui.no.such.key", TR._("ui.no.such.key"));
        }

        [Fact]
        public void Credits_build_one_block_per_line_and_close_on_a_key_only_after_two_seconds()
        {
            Game.LoadThroughPreloader("credits", 0);
            while (Engine.ActiveScene != "credits")
            {
                Host.Step();
            }
            var content = GameObject.Find("credits-content").transform;
            // Only active children count as blocks; a block without a "left" child, such as the
            // logo clone, is identified by its name.
            var blocks = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i)).Where(x => x.gameObject.activeSelf).ToList();
            Assert.Equal(new[] { "Game design", "Programming", "Art", "logo(Clone)", "Thanks for playing" },
                blocks.Select(x => x.Find("left") != null ? x.Find("left").GetComponent<Text>().text : x.name));
            Assert.Equal("Lin Selvo\nBoris Lio", blocks[1].Find("right").GetComponent<Text>().text);
            Assert.Equal(string.Empty, blocks[4].Find("right").GetComponent<Text>().text);

            // This Escape comes before two seconds have passed and is ignored, so the scene is
            // still credits three seconds later; the second one returns to mainmenu.
            Host.Key(KeyCode.Escape);
            Host.Wait(3);
            Assert.Equal("credits", Engine.ActiveScene);
            Host.Key(KeyCode.Escape);
            Host.Wait(1);
            Assert.Equal("mainmenu", Engine.ActiveScene);
        }
    }
}
