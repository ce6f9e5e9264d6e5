using UnityEngine;
using UniRx;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    /// <summary>
    /// Base of the game's components: publishes and subscribes through the kernel's event
    /// aggregator from Awake on, and gets KernelLoaded once the kernel has loaded.
    /// </summary>
    public class Entity : MonoBehaviour
    {
        public virtual void Awake()
        {
            if (uFrameKernel.IsKernelLoaded)
            {
                KernelLoaded();
            }
            else
            {
                this.OnEvent<KernelLoadedEvent>().Subscribe(x => KernelLoaded());
            }
        }

        public virtual void KernelLoaded()
        {
        }

        public UniRx.IObservable<T> OnEvent<T>()
        {
            return uFrameKernel.EventAggregator.GetEvent<T>(this);
        }

        public void Publish(object message)
        {
            uFrameKernel.EventAggregator.Publish(message);
        }

        /// <summary>
        /// Pools are keyed by the name of the entity's object, the name the clones take.
        /// </summary>
        public string GetPoolName()
        {
            return name;
        }
    }
}

// Plug-in namespaces that the scripts import but take no type from.
namespace uFrame.Json
{
}

namespace Invert.Common
{
}

namespace Assets.Plugins.uFrame.Kernel.interfaces
{
}
