/*
 * xUnit tests that drive the sawmill of level1 through the Game and Host helpers. Each loads the
 * level, then acts by tapping objects or publishing kernel events. It advances time with Host.Wait
 * and checks the materials count, child objects such as the block icon and ice, and the sawmill's
 * task and level.
 */
using System.Linq;
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Example;
using GartaLin.Services;
using Xunit;

namespace GartaLin.Tests
{
    public class BuildingTests
    {
        /// <summary>
        /// Reads the current MATERIALS count from the ResourceManager service, the figure every
        /// production check compares against.
        /// </summary>
        private static int Materials()
        {
            return Game.Service<ResourceManager>().GetCount(Resource.eType.MATERIALS);
        }

        /// <summary>
        /// Sends the message through the uFrame kernel's event aggregator, the same route the
        /// game's own events take.
        /// </summary>
        private static void Publish(object message)
        {
            uFrameKernel.EventAggregator.Publish(message);
        }

        [Fact]
        public void Sawmill_hands_out_its_produce_each_day_once_reachable()
        {
            Game.Load("level1");
            Game.Tap("rock");
            Host.Wait(12);
            // The expected total is written as 3 plus two batches of 2, so 7 once the rock tap has
            // opened the path.
            Assert.Equal(3 + 2 * 2, Materials());
        }

        [Fact]
        public void Blocked_sawmill_shows_its_block_icon_and_starts_when_the_path_opens()
        {
            Game.Load("level1");
            var icon = GameObject.Find("sawmill").transform.Find("block-icon").gameObject;
            Assert.True(icon.activeSelf);
            Host.Wait(11);
            Assert.Equal(0, Materials());
            // Finishing the rock's task directly opens the path. The icon must hide at once, and
            // one more 5-second wait must yield a single batch of 2.
            Game.Get<ResourceMapEntity>("rock").SimulateTaskComplete();
            Assert.False(icon.activeSelf);
            Host.Wait(5);
            Assert.Equal(2, Materials());
        }

        [Fact]
        public void Storm_ices_the_sawmill_until_tapped_that_many_times()
        {
            Game.Load("level1");
            var fx = Game.Capture<PlayFXCmd>();
            var errors = Game.Capture<ShowTaskMarkerErrorCmd>();
            var ice = GameObject.Find("sawmill").transform.Find("ice").gameObject;
            // A storm while the sawmill is still blocked must leave it un-iced.
            Publish(new StartSnowStormEvent { tapCount = 9 });
            Assert.False(ice.activeSelf);
            Game.Get<ResourceMapEntity>("rock").SimulateTaskComplete();
            // Two storms after the path opens: the ice must clear after exactly two taps. The
            // count of 2 from the first storm holds even though the later storm asks for 5.
            Publish(new StartSnowStormEvent { tapCount = 2 });
            Publish(new StartSnowStormEvent { tapCount = 5 });
            Assert.True(ice.activeSelf);
            Host.Wait(6);
            Assert.Equal(0, Materials());
            Game.Tap("sawmill");
            Game.Tap("sawmill");
            // Each tap on the iced sawmill plays one fx-ice-hit, and none may raise a task-marker
            // error.
            Assert.Equal(2, fx.Count(x => x.fxName == "fx-ice-hit"));
            Assert.Empty(errors);
            Assert.False(ice.activeSelf);
            Host.Wait(5);
            Assert.Equal(2, Materials());
        }

        [Fact]
        public void A_task_on_the_sawmill_skips_the_day_and_its_upgrade_hands_out_a_batch_only_under_the_spell()
        {
            Game.Load("level1");
            Game.Get<ResourceMapEntity>("rock").SimulateTaskComplete();
            var sawmill = Game.Get<ProducingBuilding>("sawmill");
            Game.Tap("sawmill");
            Assert.NotNull(Game.Service<TaskService>().GetTaskForTarget(sawmill));
            // A day passing while the upgrade task runs must hand out nothing.
            Publish(new DayLeftEvent());
            Assert.Equal(0, Materials());
            Host.Wait(2.5f);
            Assert.Null(Game.Service<TaskService>().GetTaskForTarget(sawmill));
            Assert.Equal(2, sawmill.level);
            // The finished upgrade raises the level but hands out no batch without the spell.
            Assert.Equal(0, Materials());

            Host.Wait(3);
            // Under FAST_RESOURCES_OUTPUT, the next upgrade to level 3 is expected to hand out one
            // batch of 2 on top of the earlier 2.
            Publish(new OnSpellStartedEvent { spellType = eSpellType.FAST_RESOURCES_OUTPUT });
            Game.Tap("sawmill");
            Host.Wait(2.5f);
            Assert.Equal(3, sawmill.level);
            Assert.Equal(2 + 2, Materials());
        }

        [Fact]
        public void No_day_passes_while_a_pausing_frame_is_pushed()
        {
            Game.Load("level1");
            var days = Game.Capture<DayLeftEvent>();
            var input = Game.Service<InputService>();
            // Two frames are pushed and one popped, so "pause" stays on top. No day may pass in 11
            // seconds until that last frame is popped as well.
            input.Push("pause");
            input.Push("options");
            input.Pop();
            Host.Wait(11);
            Assert.Empty(days);
            input.Pop();
            Host.Wait(5);
            Assert.Single(days);
        }
    }
}
