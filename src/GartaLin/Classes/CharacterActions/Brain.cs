using UnityEngine;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin.Classes.CharacterActions
{
    /// <summary>
    /// A worker's brain: runs the interaction its task's target pushed, then reports the task done.
    /// </summary>
    public class Brain : MonoBehaviour
    {
        private CharacterInteractionTask current;

        public void PushTask(CharacterInteractionTask task)
        {
            task.task = GetComponent<WorkerEntity>().task;
            current = task;
        }

        public void Clear()
        {
            var worker = GetComponent<WorkerEntity>();
            worker.task = null;
            current = null;
        }

        public void Update()
        {
            if (current != null && current.Run(Time.deltaTime))
            {
                var task = current.task;
                current = null;
                uFrameKernel.Container.Resolve<TaskService>().CompleteTask(task);
            }
        }
    }

    /// <summary>
    /// Works on the target for its interact count in seconds: a "hit" each second, starting at
    /// once, and the progress every frame.
    /// </summary>
    public class CharacterInteractionTask
    {
        public TaskEntity task;

        private float elapsed;
        private int hits;

        public bool Run(float deltaTime)
        {
            var target = task.target;
            float count = target.GetInteractCount();
            while (hits < Mathf.Max(1, Mathf.CeilToInt(count)) && elapsed >= hits)
            {
                hits++;
                target.OnWorkerAnimatorEvent("hit");
            }
            elapsed += deltaTime;
            target.OnTaskProgress(count > 0 ? Mathf.Clamp01(elapsed / count) : 1f);
            return elapsed >= count;
        }
    }
}
