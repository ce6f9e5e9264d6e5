/*
 * Wraps a PoolManager of Entity objects whose clones are made by instantiating the registered
 * original and are removed with Destroy. Each registration also adds a child object under this
 * service. On scene unload the pool is cleared and those children are destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using uFrame.Kernel;

using GartaLin.Classes;
using GartaLin.Classes.Pool;

using System.IO;
using System.Collections.Generic;

namespace GartaLin.Services
{
    public class PoolService : SystemServiceMonoBehavior
    {
        public PoolManager<Entity> poolManager;
        public List<GameObject> createdGameObjects;

        public override void Setup()
        {
            base.Setup();

            poolManager = new PoolManager<Entity>(PopulateFunction, DestroyFunction);

            OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x =>
            {
                Unload();
            });
        }

        public void Unload()
        {
            poolManager.Clear();

            foreach (GameObject obj in createdGameObjects)
            {
                GameObject.Destroy(obj);
            }

            createdGameObjects.Clear();
        }

        private void DestroyFunction(Entity entity)
        {
            GameObject.Destroy(entity.gameObject);
        }

        private Entity PopulateFunction(Entity original)
        {
            GameObject g = GameObject.Instantiate(original.gameObject);
            g.name = original.name;
            // A clone goes under the original's parent. If the original has no parent, it goes
            // under this service's child with the clone's name, which Register creates from
            // GetPoolName.
            g.transform.SetParent(original.transform.parent == null ? transform.Find(g.name) : original.transform.parent);
            return g.GetComponent<Entity>();
        }

        public void Register(Entity entity, int warmUpCount = 0)
        {
            GameObject child = new GameObject(entity.GetPoolName());
            child.transform.parent = transform;

            Pooler<Entity> pooler = poolManager.Create(entity);

            // Warmup runs only for positive counts; zero or less skips it.
            if (warmUpCount > 0)
            {
                pooler.Warmup(warmUpCount);
            }

            createdGameObjects.Add(child);
        }

        public Entity Fetch(string name)
        {
            return poolManager.Fetch(name);
        }

        public void Release(Entity entity)
        {
            poolManager.Release(entity);
        }

        public bool Contains(string name)
        {
            return poolManager.Contains(name);
        }
    }
}
