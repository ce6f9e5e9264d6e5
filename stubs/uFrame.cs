// Stand-in for the uFrame plug-in: the kernel, its container with [Inject], the event aggregator
// and the system service bases, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using UniRx;
using UnityEngine;

/// <summary>
/// Raised around command execution (uFrame's old command interfaces).
/// </summary>
public delegate void CommandEvent();

namespace uFrame.IOC
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>
    /// Holds registered instances; Resolve returns the first one assignable to the asked type.
    /// </summary>
    public class UFrameContainer
    {
        private readonly List<object> instances = new List<object>();

        public void RegisterInstance(object instance)
        {
            instances.Add(instance);
        }

        public object Resolve(Type type)
        {
            foreach (var instance in instances)
            {
                if (type.IsInstanceOfType(instance))
                {
                    return instance;
                }
            }
            return null;
        }

        public T Resolve<T>() where T : class
        {
            return Resolve(typeof(T)) as T;
        }

        public void Inject(object target)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(InjectAttribute), true))
                    {
                        field.SetValue(target, Resolve(field.FieldType));
                    }
                }
            }
        }

        public void Clear()
        {
            instances.Clear();
        }
    }
}

namespace uFrame.Kernel
{
    using uFrame.IOC;

    public enum SceneState
    {
        Loaded,
        Unloaded
    }

    public class SceneLoaderEvent
    {
        public SceneState State;
        public Scene SceneRoot;
    }

    public class KernelLoadedEvent
    {
    }

    /// <summary>
    /// Marks a scene that has a kernel; the preloader waits for the kernel when it finds one.
    /// </summary>
    public class Scene : MonoBehaviour
    {
    }

    /// <summary>
    /// Delivers each published message at once to every subscriber of its type or of a base type.
    /// A subscription owned by a destroyed Unity object is dropped.
    /// </summary>
    public class EventAggregator
    {
        private class Subscription
        {
            public Type type;
            public object owner;
            public Action<object> action;
            public bool removed;
        }

        private class EventObservable<T> : UniRx.IObservable<T>
        {
            public EventAggregator aggregator;
            public object owner;

            public IDisposable Subscribe(UniRx.IObserver<T> observer)
            {
                aggregator.subscriptions.Add(new Subscription { type = typeof(T), owner = owner, action = x => observer.OnNext((T)x) });
                return null;
            }
        }

        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public UniRx.IObservable<T> GetEvent<T>(object owner = null)
        {
            return new EventObservable<T> { aggregator = this, owner = owner };
        }

        public void Publish(object message)
        {
            foreach (var subscription in subscriptions.ToArray())
            {
                if (subscription.removed)
                {
                    continue;
                }
                var unityOwner = subscription.owner as UnityEngine.Object;
                if (!ReferenceEquals(unityOwner, null) && unityOwner == null)
                {
                    subscriptions.Remove(subscription);
                    continue;
                }
                if (subscription.type.IsInstanceOfType(message))
                {
                    subscription.action(message);
                }
            }
        }

        /// <summary>
        /// Drops every subscription made by game objects and services, keeping the host's own.
        /// </summary>
        public void ClearOwned()
        {
            foreach (var subscription in subscriptions)
            {
                subscription.removed = subscription.owner != null;
            }
            subscriptions.RemoveAll(x => x.removed);
        }
    }

    public interface ISystemService
    {
        void Setup();
    }

    public abstract class SystemService : ISystemService
    {
        public virtual void Setup()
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
    }

    public class SystemServiceMonoBehavior : MonoBehaviour, ISystemService
    {
        public virtual void Setup()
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
    }

    /// <summary>
    /// The level's kernel. On Start it registers its SystemServiceMonoBehavior components (on its
    /// object and children) and the SystemService instances in systemServices, fills [Inject]
    /// fields, calls each Setup, then publishes KernelLoadedEvent and SceneLoaderEvent Loaded.
    /// </summary>
    public class uFrameKernel : MonoBehaviour
    {
        private static readonly UFrameContainer container = new UFrameContainer();
        private static readonly EventAggregator eventAggregator = new EventAggregator();

        public static uFrameKernel Instance { get; private set; }
        public static bool IsKernelLoaded { get; private set; }

        public static UFrameContainer Container
        {
            get { return container; }
        }

        public static EventAggregator EventAggregator
        {
            get { return eventAggregator; }
        }

        public List<SystemService> systemServices = new List<SystemService>();

        public void Start()
        {
            Instance = this;
            var services = new List<ISystemService>(GetComponentsInChildren<SystemServiceMonoBehavior>(true));
            services.AddRange(systemServices);
            foreach (var service in services)
            {
                container.RegisterInstance(service);
            }
            foreach (var service in services)
            {
                container.Inject(service);
            }
            foreach (var service in services)
            {
                service.Setup();
            }
            IsKernelLoaded = true;
            Publish(new KernelLoadedEvent());
            Publish(new SceneLoaderEvent { State = SceneState.Loaded, SceneRoot = FindObjectOfType<Scene>() });
        }

        public void Publish(object message)
        {
            eventAggregator.Publish(message);
        }

        public static void DestroyKernel()
        {
            var kernel = Instance;
            Instance = null;
            if (IsKernelLoaded)
            {
                eventAggregator.Publish(new SceneLoaderEvent { State = SceneState.Unloaded, SceneRoot = FindObjectOfType<Scene>() });
            }
            IsKernelLoaded = false;
            eventAggregator.ClearOwned();
            container.Clear();
            if (kernel != null)
            {
                Destroy(kernel.gameObject);
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                DestroyKernel();
            }
        }
    }
}
