/*
 * Checks the task cycle on level1's rocks and bush: a tap spends stock and starts a worker,
 * finishing pays resources, score, goal and achievement counters and removes the target's
 * announced path points, short stock only shows an error marker, and a later second tap cancels
 * with a refund. Stock reads the ResourceManager count of one resource type.
 */
using System.Linq;
using GartaLin.Classes;
using GartaLin.Classes.Path;
using GartaLin.Example;
using GartaLin.Services;
using Xunit;

namespace GartaLin.Tests
{
    public class TaskTests
    {
        private static int Stock(Resource.eType type)
        {
            return Game.Service<ResourceManager>().GetCount(type);
        }

        [Fact]
        public void Tap_sends_a_worker_and_the_finished_task_rewards()
        {
            Game.Load("level1");
            var scores = Game.Capture<PushScoreCmd>();
            var goals = Game.Capture<GoalEventCmd>();
            var rock = Game.Get<ResourceMapEntity>("rock");
            Game.Tap("rock");
            Assert.Equal(Task.eTaskStatus.RUNNING, Game.Service<TaskService>().GetTaskForTarget(rock).status);
            // Food starts at 3, so the running rock task has taken one.
            Assert.Equal(2, Stock(Resource.eType.FOOD));
            Host.Wait(3.5f);
            Assert.Equal(3, Stock(Resource.eType.MATERIALS));
            Assert.Equal(15, Assert.Single(scores).score);
            Assert.Equal("rock-1", Assert.Single(goals).data[0]);
            // After 3.5 seconds the task has paid 3 materials and 15 points, sent goal "rock-1"
            // and switched the rock off with its announced points cleared.
            Assert.False(rock.gameObject.activeSelf);
            Assert.Empty(Game.Get<PathData>("path").GetAnnouncedPoints(rock.gameObject));
        }

        [Fact]
        public void Tap_with_short_stock_shows_the_error_marker_and_makes_no_task()
        {
            Game.Load("level1");
            var errors = Game.Capture<ShowTaskMarkerErrorCmd>();
            var bush = Game.Get<ResourceMapEntity>("bush");
            Game.Tap("bush");
            Assert.Same(bush, Assert.Single(errors).target);
            Assert.Null(Game.Service<TaskService>().GetTaskForTarget(bush));
            Assert.Equal(3, Stock(Resource.eType.FOOD));
        }

        [Fact]
        public void Second_tap_later_than_0_4_s_cancels_and_refunds()
        {
            Game.Load("level1");
            var cancels = Game.Capture<CancelTaskCmd>();
            var rock = Game.Get<ResourceMapEntity>("rock");
            var tasks = Game.Service<TaskService>();
            Game.Tap("rock");
            var task = tasks.GetTaskForTarget(rock);
            Game.Tap("rock");
            // A second tap right after the first does not cancel; one made after another 0.3
            // seconds does.
            Assert.Empty(cancels);
            Host.Wait(0.3f);
            Game.Tap("rock");
            Assert.Single(cancels);
            Assert.Equal(Task.eTaskStatus.CANCELLED, task.status);
            Assert.Null(tasks.GetTaskForTarget(rock));
            Assert.Null(task.worker.task);
            // Cancelling frees both the worker and the target and gives the food back; the rock
            // then stays active and no materials arrive.
            Assert.Equal(3, Stock(Resource.eType.FOOD));
            Host.Wait(4);
            Assert.True(rock.gameObject.activeSelf);
            Assert.Equal(0, Stock(Resource.eType.MATERIALS));
        }

        [Fact]
        public void Finish_splits_the_tag_into_counters_and_may_keep_the_object()
        {
            Game.Load("level1");
            var counters = Game.Capture<AchievementCounterEvent>();
            var scores = Game.Capture<PushScoreCmd>();
            var rock = Game.Get<ResourceMapEntity>("rock");
            var bush = Game.Get<ResourceMapEntity>("bush");
            rock.deactivateOnFinished = false;
            rock.SimulateTaskComplete();
            bush.SimulateTaskComplete();
            // The rock raises one counter and the bush two, each finish adds its score, and with
            // deactivateOnFinished false the rock stays active yet still loses its announced
            // points.
            Assert.Equal(new[] { "TASK_COMPLETED_STONE", "TASK_COMPLETED_CLEARING", "TASK_COMPLETED_CLEARING" }, counters.Select(x => x.ev));
            Assert.Equal(new[] { 15, 10 }, scores.Select(x => x.score));
            Assert.True(rock.gameObject.activeSelf);
            Assert.False(bush.gameObject.activeSelf);
            Assert.Empty(Game.Get<PathData>("path").GetAnnouncedPoints(rock.gameObject));
        }
    }
}
