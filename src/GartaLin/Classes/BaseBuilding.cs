using UniRx;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin.Classes
{
    /// <summary>
    /// A building: its task repairs or upgrades it (LevelUp) and it stays on the map and on the
    /// path afterwards. Its level comes from the config.
    /// </summary>
    public class BaseBuilding : ResourceMapEntity
    {
        public int level;

        public BaseBuilding()
        {
            deactivateOnFinished = false;
            removeFromPathOnFinished = false;
        }

        public override void Awake()
        {
            base.Awake();
            this.OnEvent<EventPathChanged>().Subscribe(OnPathChanged);
        }

        public override void LoadConfig()
        {
            base.LoadConfig();
            level = config.GetInt("level", 0);
        }

        protected virtual void OnPathChanged(EventPathChanged ev)
        {
        }

        /// <summary>
        /// Whether a valid, unblocked path leads from the workers' home to this building.
        /// </summary>
        protected bool CheckPathForTarget()
        {
            var home = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>().GetHome();
            return uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>().PathIsValidAndUnblocked(home, gameObject);
        }

        public virtual void OnLevelIncrease()
        {
        }

        public virtual void LevelUp()
        {
            level++;
            OnLevelIncrease();
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();
            LevelUp();
        }
    }
}
