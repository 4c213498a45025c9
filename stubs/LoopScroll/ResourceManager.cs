// Stand-in for the loop-list library's object pool (SG.ResourceManager, SG.PoolInflationType): pools of prefab clones by Resources path.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SG
{
    public enum PoolInflationType
    {
        DOUBLE
    }

    public class ResourceManager : MonoBehaviour
    {
        sealed class Pool
        {
            public GameObject prefab;
            public PoolInflationType type;
            public int size;
            public readonly Stack<GameObject> free = new Stack<GameObject>();
        }

        static ResourceManager instance;

        readonly Dictionary<string, Pool> pools = new Dictionary<string, Pool>();
        // Pool name of every object a pool made.
        readonly Dictionary<GameObject, string> owners = new Dictionary<GameObject, string>();

        // The manager of the scene, created on a GameObject "ResourceManager" when there is none (or it was destroyed).
        public static ResourceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = GameObject.Find("ResourceManager");
                    instance = go != null ? go.GetComponent<ResourceManager>() : null;
                    if (instance == null)
                    {
                        instance = (go != null ? go : new GameObject("ResourceManager")).AddComponent<ResourceManager>();
                    }
                }
                return instance;
            }
        }

        // The prefab is Resources.Load<GameObject>(poolName); a pool that exists already is kept as it is.
        public void InitPool(string poolName, int size, PoolInflationType type = PoolInflationType.DOUBLE)
        {
            if (pools.ContainsKey(poolName))
            {
                return;
            }
            GameObject prefab = Resources.Load<GameObject>(poolName);
            if (prefab == null)
            {
                Debug.LogError("[ResourceManager] no prefab at " + poolName);
                return;
            }
            var pool = new Pool { prefab = prefab, type = type };
            pools[poolName] = pool;
            Grow(poolName, pool, size);
        }

        void Grow(string poolName, Pool pool, int count)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(pool.prefab);
                go.name = pool.prefab.name;
                go.SetActive(false);
                go.transform.SetParent(transform, false);
                owners[go] = poolName;
                pool.free.Push(go);
                pool.size++;
            }
        }

        // Takes an object from the pool, inflating it when empty; an unknown pool is made on the way.
        public GameObject GetObjectFromPool(string poolName, bool autoActive = true, int autoCreate = 0)
        {
            if (!pools.ContainsKey(poolName))
            {
                InitPool(poolName, Math.Max(1, autoCreate));
            }
            if (!pools.TryGetValue(poolName, out Pool pool))
            {
                return null;
            }
            while (pool.free.Count > 0 && pool.free.Peek() == null)
            {
                pool.free.Pop();
                pool.size--;
            }
            if (pool.free.Count == 0)
            {
                Grow(poolName, pool, pool.type == PoolInflationType.DOUBLE ? Math.Max(1, pool.size) : 1);
            }
            GameObject go = pool.free.Pop();
            go.SetActive(autoActive);
            return go;
        }

        // Back to its pool, inactive, under the manager; an object from no pool is destroyed.
        public void ReturnObjectToPool(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            if (!owners.TryGetValue(go, out string poolName) || !pools.TryGetValue(poolName, out Pool pool))
            {
                Destroy(go);
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(transform, false);
            if (!pool.free.Contains(go))
            {
                pool.free.Push(go);
            }
        }
    }
}
