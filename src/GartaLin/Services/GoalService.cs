/*
 * On level load, pairs the scene's goal rows with the config's goals by index and hides the rows
 * left over; each goal event then updates every visible row's goal and refreshes it.
 */
using UnityEngine;
using UniRx;
using uFrame.Kernel;
using GartaLin.Classes.Goals;
using GartaLin.Components;

namespace GartaLin.Services
{
    /// <summary>
    /// The level's goals from its config ("goals" of them), each shown on one goal row; goal
    /// events update the goals and their rows.
    /// </summary>
    public class GoalService : SystemService
    {
        public override void Setup()
        {
            OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x =>
            {
                var config = uFrameKernel.Container.Resolve<LevelSettingsService>().GetConfig();
                var rows = Object.FindObjectsOfType<UIGoalEntity>();
                for (int i = 0; i < rows.Length; i++)
                {
                    // With "goals" 2 and four rows, rows 0 and 1 get goals 0 and 1 and rows 2 and
                    // 3 are hidden.
                    if (i < config.GetInt("goals", 0))
                    {
                        rows[i].goal = BaseGoal.FromConfig(config, i);
                        rows[i].UpdateState();
                    }
                    else
                    {
                        rows[i].gameObject.SetActive(false);
                    }
                }
            });
            OnEvent<GoalEventCmd>().Subscribe(x =>
            {
                // FindObjectsOfType skips inactive objects, so hidden rows, which have no goal,
                // get no events.
                foreach (var row in Object.FindObjectsOfType<UIGoalEntity>())
                {
                    row.goal.OnGoalEvent(x);
                    row.UpdateState();
                }
            });
        }
    }
}
