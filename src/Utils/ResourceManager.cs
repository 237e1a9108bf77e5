using System.Collections.Generic;
using GameStaticData;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Scene singleton holding the static data asset and a pool of instances per prefab.
    /// </summary>
    public class ResourceManager : MonoBehaviour
    {
        public ResourceHolder ResourceHolder;

        public static ResourceManager Instance { get { return mInstance; } }

        protected static ResourceManager mInstance = null;

        protected Dictionary<GameObject, Stack<GameObject>> mPools = new Dictionary<GameObject, Stack<GameObject>>();
        protected Dictionary<GameObject, GameObject> mPrefabOfInstance = new Dictionary<GameObject, GameObject>();

        private void Awake()
        {
            // A manager from a scene that is gone compares equal to null, so the new one takes over.
            if (mInstance == null)
            {
                mInstance = this;
            }
        }

        /// <summary>
        /// Returns an active instance of the prefab, reusing a released one when there is one; null
        /// for a null prefab.
        /// </summary>
        public GameObject GetObject(GameObject prefab)
        {
            if (prefab == null)
            {
                return null;
            }

            Stack<GameObject> pool;
            if (mPools.TryGetValue(prefab, out pool))
            {
                while (pool.Count > 0)
                {
                    GameObject pooled = pool.Pop();
                    if (pooled == null)
                    {
                        continue;
                    }
                    pooled.transform.SetParent(null);
                    pooled.SetActive(true);
                    return pooled;
                }
            }

            GameObject instance = Instantiate(prefab);
            instance.SetActive(true);
            mPrefabOfInstance[instance] = prefab;
            return instance;
        }

        /// <summary>
        /// Deactivates the object and keeps it for the next GetObject of its prefab; an object that
        /// did not come from the pool is destroyed.
        /// </summary>
        public void ReleaseObject(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }

            GameObject prefab;
            if (!mPrefabOfInstance.TryGetValue(obj, out prefab))
            {
                Destroy(obj);
                return;
            }

            obj.SetActive(false);
            obj.transform.SetParent(transform, false);

            Stack<GameObject> pool;
            if (!mPools.TryGetValue(prefab, out pool))
            {
                pool = new Stack<GameObject>();
                mPools[prefab] = pool;
            }
            if (!pool.Contains(obj))
            {
                pool.Push(obj);
            }
        }
    }
}
