using System.Linq;
using UnityEngine;
using GartaLin.Components;
using GartaLin.Services;

namespace GartaLin.Classes.Goals
{
    /// <summary>
    /// A level goal: count goal events of one kind (e.g. TASK_FINISHED) on its target objects,
    /// given by guid. Its description key is formatted with the count and the needed count.
    /// </summary>
    public class BaseGoal
    {
        public string ev;
        public string[] targets;
        public int needed;
        public int count;
        public string description;

        /// <summary>
        /// Reads goal N of a level's config: goalN.event, goalN.targets (guids), goalN.count and
        /// goalN.description.
        /// </summary>
        public static BaseGoal FromConfig(ConfigEntry config, int index)
        {
            string prefix = "goal" + index + ".";
            return new BaseGoal
            {
                ev = config.GetString(prefix + "event", string.Empty),
                targets = config.GetString(prefix + "targets", string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray(),
                needed = config.GetInt(prefix + "count", 1),
                description = config.GetString(prefix + "description", string.Empty)
            };
        }

        public void OnGoalEvent(GoalEventCmd cmd)
        {
            if (cmd.ev == ev && !IsComplete() && cmd.data.Length > 0 && targets.Contains(cmd.data[0] as string))
            {
                count++;
            }
        }

        public string GetDescription()
        {
            return string.Format(TR._(description), count, needed);
        }

        public bool IsComplete()
        {
            return count >= needed;
        }

        private ResourceMapEntity[] GetTargetObjects()
        {
            return Object.FindObjectsOfType<ResourceMapEntity>().Where(x => targets.Contains(x.guid)).ToArray();
        }

        public void OnHighlightStart()
        {
            foreach (var target in GetTargetObjects())
            {
                target.Publish(new ShowOutlineHintCmd { target = target });
            }
        }

        public void OnHighlightStop()
        {
            foreach (var target in GetTargetObjects())
            {
                target.Publish(new HideOutlineHintCmd { target = target });
            }
        }

        public void OnHighlightTick()
        {
            foreach (var target in GetTargetObjects())
            {
                Extensions.AnimateShaderHighlight(target);
            }
        }
    }
}
