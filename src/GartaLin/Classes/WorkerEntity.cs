using UnityEngine;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;

namespace GartaLin.Classes
{
    /// <summary>
    /// A worker; its brain runs the task it has taken.
    /// </summary>
    public class WorkerEntity : Entity
    {
        public enum eWorkerType
        {
            WORKER,
            BUILDER
        }

        public eWorkerType workerType;
        public TaskEntity task;
        public Brain brain;

        public override void Awake()
        {
            base.Awake();
            brain = GetComponent<Brain>() ?? gameObject.AddComponent<Brain>();
        }
    }

    /// <summary>
    /// Where the workers live: paths to tasks start here.
    /// </summary>
    public class LivingBuilding : ResourceMapEntity
    {
    }

    public class MineBuilding : ResourceMapEntity
    {
    }

    public class BaseEnemy : ResourceMapEntity
    {
    }
}
