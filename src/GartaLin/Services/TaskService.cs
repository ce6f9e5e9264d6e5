using System.Collections.Generic;
using UnityEngine;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Interfaces;

namespace GartaLin.Services
{
    public class Task
    {
        public enum eTaskStatus
        {
            PENDING,
            PENDING_COMPLETE,
            PREPARING,
            WAITING_OTHERS,
            RUNNING,
            CANCELLED,
            FINISHED
        }

        public eTaskStatus status;
    }

    /// <summary>
    /// One worker's task on a target.
    /// </summary>
    public class TaskEntity : Task
    {
        public ITaskTarget target;
        public WorkerEntity worker;
    }

    /// <summary>
    /// Gives tasks to free workers. A pushed task takes the target's required resources and is
    /// PENDING; on the next frame its worker starts it (RUNNING); when the worker's interaction
    /// has passed it is FINISHED and the target's produce goes to the stock, unless the target is
    /// a building (it produces by day). A cancel gives the required resources back.
    /// </summary>
    public class TaskService : SystemServiceMonoBehavior
    {
        [Inject]
        public ResourceManager resourceManager;
        [Inject]
        public WorkerManager workerManager;
        [Inject]
        public PathService pathService;

        private readonly List<TaskEntity> tasks = new List<TaskEntity>();

        public override void Setup()
        {
            base.Setup();
            tasks.Clear();
            OnEvent<CancelTaskCmd>().Subscribe(x =>
            {
                var task = GetTaskForTarget(x.taskTarget);
                if (task != null)
                {
                    tasks.Remove(task);
                    task.worker.brain.Clear();
                    resourceManager.Add(task.target.GetRequire());
                    SetStatus(task, Task.eTaskStatus.CANCELLED);
                    Publish(new EventTaskCancelled());
                }
            });
        }

        public TaskEntity GetTaskForTarget(ITaskTarget target)
        {
            return tasks.Find(x => x.target == target);
        }

        public bool IsAvailable(ITaskTarget target)
        {
            return GetAvailableStatus(target) == eAvailableStatus.PENDING;
        }

        public eAvailableStatus GetAvailableStatus(ITaskTarget target)
        {
            if (!target.IsWorkAvailable())
            {
                return eAvailableStatus.NOT_AVAILABLE;
            }
            var status = target.OnTryPushTask();
            if (status != eAvailableStatus.PENDING)
            {
                return status;
            }
            if (!resourceManager.HasResources(target.GetRequire()))
            {
                return eAvailableStatus.NO_RESOURCES;
            }
            if (!workerManager.IsHaveWorker(target.GetWorkerType()))
            {
                return eAvailableStatus.NO_WORKER;
            }
            if (!pathService.PathIsValidAndUnblocked(workerManager.GetHome(), target.gameObject))
            {
                return eAvailableStatus.NO_PATH;
            }
            return eAvailableStatus.PENDING;
        }

        /// <summary>
        /// isBot pushes also need the target to accept bots.
        /// </summary>
        public bool TryPushTask(ITaskTarget target, bool isBot)
        {
            if (GetTaskForTarget(target) != null || !IsAvailable(target) || (isBot && !target.IsWorkAvailableForBot()))
            {
                return false;
            }
            var task = new TaskEntity { target = target, worker = workerManager.GetFreeWorker(target.GetWorkerType()) };
            task.worker.task = task;
            resourceManager.Take(target.GetRequire());
            tasks.Add(task);
            SetStatus(task, Task.eTaskStatus.PENDING);
            Publish(new EventTaskCreated());
            return true;
        }

        public void Update()
        {
            foreach (var task in tasks.ToArray())
            {
                if (task.status == Task.eTaskStatus.PENDING)
                {
                    SetStatus(task, Task.eTaskStatus.RUNNING);
                    task.target.SetupTask(task.worker.brain);
                }
            }
        }

        /// <summary>
        /// Called by the worker's brain when the interaction has passed.
        /// </summary>
        public void CompleteTask(TaskEntity task)
        {
            tasks.Remove(task);
            task.worker.task = null;
            if (!(task.target is BaseBuilding))
            {
                Publish(new PushResourcesCmd { resources = task.target.GetProduce() });
            }
            SetStatus(task, Task.eTaskStatus.FINISHED);
            Publish(new EventTaskCompleted());
        }

        private void SetStatus(TaskEntity task, Task.eTaskStatus status)
        {
            task.status = status;
            task.target.OnTaskStatus(status);
        }
    }
}
