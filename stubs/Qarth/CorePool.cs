// Stand-in for Qarth's object pools and resource loader (Qarth is not available here): pools keyed by name, assets from the host.
using System.Collections.Generic;
using UnityEngine;

namespace Qarth
{
    public class PoolObjectComponent : MonoBehaviour
    {
        public virtual void OnReset2Cache()
        {
        }
    }

    public class GameObjectPoolMgr : TMonoSingleton<GameObjectPoolMgr>
    {
        private class Pool
        {
            public GameObject prefab;
            public Transform container;
            public int maxCount;
            public readonly List<GameObject> cache = new List<GameObject>();
        }

        private static readonly Dictionary<string, Pool> m_Pools = new Dictionary<string, Pool>();

        internal static void ClearAll()
        {
            m_Pools.Clear();
        }

        public void AddPool(string name, GameObject prefab, int maxCount, int initCount)
        {
            if (m_Pools.ContainsKey(name))
            {
                return;
            }
            Pool pool = new Pool();
            pool.prefab = prefab;
            pool.maxCount = maxCount;
            GameObject container = new GameObject("Pool_" + name);
            container.SetActive(false);
            container.transform.SetParent(transform, false);
            pool.container = container.transform;
            m_Pools.Add(name, pool);
            if (prefab == null)
            {
                Log.e("GameObjectPoolMgr: no prefab for pool " + name);
                return;
            }
            for (int i = 0; i < initCount && i < maxCount; i++)
            {
                pool.cache.Add(Create(name, pool));
            }
        }

        // The object stays under the pool's inactive container until the caller reparents it.
        public GameObject Allocate(string name)
        {
            Pool pool;
            if (!m_Pools.TryGetValue(name, out pool))
            {
                Log.e("GameObjectPoolMgr: no pool " + name);
                return null;
            }
            while (pool.cache.Count > 0)
            {
                GameObject cached = pool.cache[pool.cache.Count - 1];
                pool.cache.RemoveAt(pool.cache.Count - 1);
                if (cached != null)
                {
                    return cached;
                }
            }
            if (pool.prefab == null)
            {
                Log.e("GameObjectPoolMgr: no prefab for pool " + name);
                return null;
            }
            return Create(name, pool);
        }

        public void Recycle(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            Pool pool;
            if (!m_Pools.TryGetValue(obj.name, out pool))
            {
                Log.w("GameObjectPoolMgr: no pool for " + obj.name + ", destroyed");
                Object.Destroy(obj);
                return;
            }
            if (pool.cache.Contains(obj))
            {
                return;
            }
            obj.transform.SetParent(pool.container, true);
            foreach (PoolObjectComponent com in obj.GetComponents<PoolObjectComponent>())
            {
                com.OnReset2Cache();
            }
            if (pool.cache.Count >= pool.maxCount)
            {
                Object.Destroy(obj);
                return;
            }
            pool.cache.Add(obj);
        }

        public int GetCacheCount(string name)
        {
            Pool pool;
            return m_Pools.TryGetValue(name, out pool) ? pool.cache.Count : 0;
        }

        private static GameObject Create(string name, Pool pool)
        {
            GameObject obj = Object.Instantiate(pool.prefab, pool.container);
            obj.name = name;
            return obj;
        }
    }

    public class ResLoader
    {
        private static readonly Dictionary<string, Sprite> m_BlankSprites = new Dictionary<string, Sprite>();

        private readonly string m_Label;

        private ResLoader(string label)
        {
            m_Label = label;
        }

        public static ResLoader Allocate(string label = null)
        {
            return new ResLoader(label);
        }

        // The host's asset of that name, else a blank Sprite of that name (missing art is a blank placeholder).
        public Object LoadSync(string name)
        {
            Object asset = Host.LoadAsset(name);
            if (asset != null)
            {
                return asset;
            }
            Sprite sprite;
            if (!m_BlankSprites.TryGetValue(name, out sprite))
            {
                sprite = Sprite.Create(name);
                m_BlankSprites.Add(name, sprite);
            }
            return sprite;
        }

        internal static void ClearCache()
        {
            m_BlankSprites.Clear();
        }
    }
}
