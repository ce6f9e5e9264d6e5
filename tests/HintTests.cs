/*
 * xUnit tests for the hint UI in level1. Holding an object, or publishing ShowHintCmd or
 * ShowOutlineHintCmd from an entity, fills the "ui-hint" texts, count colors and the outline hint.
 * The tests read these back through child paths, and also check HintService.FitToScreen against
 * screen margins and PoolService reuse and cleanup.
 */
using System.Linq;
using GartaLin.Classes;
using GartaLin.Example;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GartaLin.Tests
{
    public class HintTests
    {
        /// <summary>
        /// Looks up the Text component at a child path of the "ui-hint" object on every call, so
        /// the values read are always current.
        /// </summary>
        private static Text Text(string path) => GameObject.Find("ui-hint").transform.Find(path).GetComponent<Text>();

        [Fact]
        public void Holding_the_rocks_shows_their_hint_fading_in_and_their_outline_hint()
        {
            Game.Load("level1");
            Game.Hold("rock");
            Assert.Equal("Rocks", Text("header").text);
            Assert.Equal("Rocks block the road.", Text("description").text);
            Assert.Equal("1", Text("container/require/slot0/count").text);
            var group = GameObject.Find("ui-hint").GetComponent<CanvasGroup>();
            float alpha = group.alpha;
            // With time scale 0, one step must still raise the alpha by at least 0.01. The fade-in
            // is therefore expected to run on unscaled time, and it must have started above 0.01
            // before the step.
            Time.timeScale = 0;
            Host.Step();
            Assert.InRange(alpha, 0.01f, group.alpha - 0.01f);
            var rock = Game.Get<ResourceMapEntity>("rock");
            var outline = Object.FindObjectOfType<OutlineHintEntity>();
            Assert.Same(rock, outline.target);
            // The outline hint sits at the target's outline-hint position moved 10 units along +z.
            Assert.Equal(rock.GetOutlineHintPosition() + Vector3.forward * 10, outline.transform.position);
        }

        [Fact]
        public void Empty_override_text_falls_back_and_an_empty_override_array_is_kept()
        {
            Game.Load("level1");
            var rock = Game.Get<ResourceMapEntity>("rock");
            // An empty header override falls back to "Rocks", while an empty require array counts
            // as a real override and hides the require row.
            rock.Publish(new ShowHintCmd { target = rock, overrideHeader = "", overrideDescription = "Mind them", overrideRequire = new Resource[0] });
            Assert.Equal("Rocks", Text("header").text);
            Assert.Equal("Mind them", Text("description").text);
            Assert.False(Text("container/require/require-text").transform.parent.gameObject.activeSelf);
        }

        [Fact]
        public void Counts_turn_red_when_short_or_negative_and_a_builder_takes_slot_0()
        {
            Game.Load("level1");
            var rock = Game.Get<ResourceMapEntity>("rock");
            rock.Publish(new ShowHintCmd { target = rock, overrideRequire = new[] { new Resource(Resource.eType.FOOD, 3), new Resource(Resource.eType.FOOD, 4), new Resource(Resource.eType.GOLD, -1) } });
            var slots = Enumerable.Range(0, 3).Select(i => Text("container/require/slot" + i + "/count")).ToArray();
            // FOOD 3 stays normal, while FOOD 4 turns red as short and GOLD -1 turns red as
            // negative.
            Assert.Equal(new[] { false, true, true }, slots.Select(x => x.color == Color.red));
            // Once the builder has a task and 10 gold is taken, the sawmill hint must show "1" in
            // slot 0 and "5" in slot 1, both red.
            Game.Get<WorkerEntity>("builder").task = new TaskEntity();
            Game.Service<ResourceManager>().Take(new[] { new Resource(Resource.eType.GOLD, 10) });
            rock.Publish(new ShowHintCmd { target = Game.Get<ProducingBuilding>("sawmill") });
            Assert.Equal(new[] { "1", "5" }, slots.Take(2).Select(x => x.text));
            Assert.All(slots.Take(2), x => Assert.Equal(Color.red, x.color));
        }

        [Fact]
        public void FitToScreen_moves_a_hint_past_the_margins_back_inside()
        {
            Game.Load("level1");
            var hint = GameObject.Find("ui-hint").GetComponent<RectTransform>();
            var corners = new Vector3[4];
            var fit = Game.Service<HintService>();
            // The world point of screen pixel (40, 1040) is where the hint's top-left corner must
            // land. GetWorldCorners puts the top-left corner at index 1 and the top-right at index
            // 2.
            var topLeft = Camera.main.ScreenToWorldPoint(new Vector3(40, 1040));
            hint.position = new Vector3(-9, 5, 0);
            fit.FitToScreen();
            hint.GetWorldCorners(corners);
            Assert.Equal(topLeft.x, corners[1].x, 3);
            Assert.Equal(topLeft.y, corners[1].y, 3);
            hint.position = new Vector3(9, 0, 0);
            fit.FitToScreen();
            hint.GetWorldCorners(corners);
            // A hint pushed past the right edge must end with its top-right corner at the mirror
            // of the left margin.
            Assert.Equal(-topLeft.x, corners[2].x, 3);
        }

        [Fact]
        public void Pool_reuses_released_copies_and_drops_its_pools_on_unload()
        {
            Game.Load("level1");
            var pool = Game.Service<PoolService>();
            var first = pool.Fetch("outline-hint");
            // A released copy is deactivated and handed back by the next Fetch of the same key
            // rather than a new one.
            pool.Release(first);
            Assert.False(first.gameObject.activeSelf);
            Assert.Same(first, pool.Fetch("outline-hint"));
            // Destroying the kernel must leave the pool with no entry for the key.
            uFrame.Kernel.uFrameKernel.DestroyKernel();
            Assert.False(pool.Contains("outline-hint"));
        }

        [Fact]
        public void Outline_hint_shows_once_per_target_and_never_for_NONE()
        {
            Game.Load("level1");
            var rock = Game.Get<ResourceMapEntity>("rock");
            var bush = Game.Get<ResourceMapEntity>("bush");
            // Publishing twice for the rock and once for the bush with hint type NONE must leave
            // exactly one outline hint, aimed at the rock.
            bush.hintType = eHintType.NONE;
            rock.Publish(new ShowOutlineHintCmd { target = rock });
            rock.Publish(new ShowOutlineHintCmd { target = rock });
            rock.Publish(new ShowOutlineHintCmd { target = bush });
            Assert.Same(rock, Assert.Single(Object.FindObjectsOfType<OutlineHintEntity>()).target);
        }
    }
}
