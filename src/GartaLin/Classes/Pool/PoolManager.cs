/*
 * Hands out reusable copies of components. PoolManager keeps one Pooler per original, keyed by the
 * original's name; Fetch and Release route by name to that pooler. Each Pooler makes copies
 * through the populate function, records every copy in all and keeps the inactive ones in free. A
 * copy is released through its own name, so populate must give copies their original's name. The
 * destroy function is used only by Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes.Pool
{
    /// <summary>
    /// Copies of one original: Fetch hands out an inactive copy (making one when none is left),
    /// Release puts it back inactive.
    /// </summary>
    public class Pooler<T> where T : Component
    {
        private readonly T original;
        private readonly Func<T, T> populate;
        /// <summary>
        /// Used as a stack, so the copy released last is the first one fetched again.
        /// </summary>
        private readonly List<T> free = new List<T>();
        /// <summary>
        /// Holds every copy ever made, including fetched ones, so Clear can destroy them all.
        /// </summary>
        public readonly List<T> all = new List<T>();

        public Pooler(T original, Func<T, T> populate)
        {
            this.original = original;
            this.populate = populate;
        }

        public void Warmup(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each copy is released straight after it is made, leaving count inactive copies
                // ready in free.
                Release(Create());
            }
        }

        private T Create()
        {
            var item = populate(original);
            all.Add(item);
            return item;
        }

        public T Fetch()
        {
            T item;
            if (free.Count > 0)
            {
                item = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            else
            {
                item = Create();
            }
            // Activated on every fetch, whether the copy is new or reused.
            item.gameObject.SetActive(true);
            return item;
        }

        public void Release(T item)
        {
            item.gameObject.SetActive(false);
            // The Contains check stops a copy released twice from being handed out twice. It scans
            // the whole free list.
            if (!free.Contains(item))
            {
                free.Add(item);
            }
        }
    }

    /// <summary>
    /// One pooler per original, keyed by the original's name (the name its copies take).
    /// </summary>
    public class PoolManager<T> where T : Component
    {
        private readonly Func<T, T> populate;
        private readonly Action<T> destroy;
        private readonly Dictionary<string, Pooler<T>> poolers = new Dictionary<string, Pooler<T>>();

        public PoolManager(Func<T, T> populate, Action<T> destroy)
        {
            this.populate = populate;
            this.destroy = destroy;
        }

        public Pooler<T> Create(T original)
        {
            var pooler = new Pooler<T>(original, populate);
            // Calling Create again for the same name replaces the pooler, and Clear then no longer
            // reaches the earlier pooler's copies.
            poolers[original.name] = pooler;
            return pooler;
        }

        public bool Contains(string name)
        {
            return poolers.ContainsKey(name);
        }

        public T Fetch(string name)
        {
            return poolers[name].Fetch();
        }

        public void Release(T item)
        {
            // Looked up by the item's current name. A name no original registered throws
            // KeyNotFoundException.
            poolers[item.name].Release(item);
        }

        public void Clear()
        {
            foreach (var pooler in poolers.Values)
            {
                foreach (var item in pooler.all)
                {
                    destroy(item);
                }
            }
            // After this, Contains is false for every name until Create is called again.
            poolers.Clear();
        }
    }
}
