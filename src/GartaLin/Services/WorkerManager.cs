/*
 * Looks up workers and a home by scanning every active object on each call. A free worker is the
 * first WorkerEntity of the requested type whose task is null, and IsHaveWorker only tests whether
 * that lookup finds one. GetHome returns the first LivingBuilding's GameObject, or null when there
 * is none.
 */
using System.Linq;
using UnityEngine;
using uFrame.Kernel;
using GartaLin.Classes;

namespace GartaLin.Services
{
    /// <summary>
    /// The scene's workers and their home.
    /// </summary>
    public class WorkerManager : SystemServiceMonoBehavior
    {
        public WorkerEntity GetFreeWorker(WorkerEntity.eWorkerType workerType)
        {
            return FindObjectsOfType<WorkerEntity>().FirstOrDefault(x => x.workerType == workerType && x.task == null);
        }

        public bool IsHaveWorker(WorkerEntity.eWorkerType workerType)
        {
            return GetFreeWorker(workerType) != null;
        }

        public GameObject GetHome()
        {
            var home = FindObjectOfType<LivingBuilding>();
            return home != null ? home.gameObject : null;
        }
    }
}
