using UnityEngine;
using UniRx;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    /// <summary>
    /// An object on the level map: its settings come from the game config by id, and InputService
    /// reaches its input handlers by SendMessage.
    /// </summary>
    public class MapEntity : Entity
    {
        public string id = string.Empty;
        public string guid = string.Empty;
        public SpriteRenderer[] spriteRenderers = new SpriteRenderer[0];

        protected ConfigEntry config;

        public override void Awake()
        {
            if (spriteRenderers.Length == 0)
            {
                spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            }
            LoadConfig();
            base.Awake();
        }

        public virtual void LoadConfig()
        {
            config = ConfigDatabase.GetProjectInstance().GetMapObject(id);
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            // Subscribed once the services are set up, so they see the scene load first.
            this.OnEvent<SceneLoaderEvent>().Subscribe(x =>
            {
                if (x.State == SceneState.Loaded)
                {
                    OnSceneLoaded();
                }
            });
        }

        public virtual void OnSceneLoaded()
        {
        }

        public virtual void Update()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                OnUpdate();
            }
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnInputDown()
        {
        }

        public virtual void OnInputDownAlternate()
        {
        }

        public virtual void OnInputEnter()
        {
        }

        public virtual void OnInputExit()
        {
        }
    }
}
