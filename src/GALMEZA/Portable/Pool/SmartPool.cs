using AssetBundles;
using GALMEZA.Portable.Singletons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALMEZA.Portable.Pool
{
    public class SmartPool : AutoSingletonMonoBehaviour<SmartPool>
    {
        public override bool DontDestroy
        {
            // Always reports true; assignments are ignored.
            get { return true; }
            set { }
        }

        /// <summary>
        /// Find pool by prefab name or prefab instance
        /// </summary>
        /// <param name="prefab"></param>
        /// <returns></returns>
        Pool FindTargetPool(GameObject prefab)
        {
            // Pools are matched by name only, so two prefabs with the same name share one pool.
            // Spawned instances carry the pool name, so an instance also finds its own pool.
            return pools.FirstOrDefault<Pool>(pool => pool.poolName == prefab.name);
        }

        public GameObject Spawn(string resourcesPath)
        {
            var resObj = Resources.Load<GameObject>(resourcesPath);

            if (resObj == null)
            {
                Debug.LogError("[SmartPool] No Object On Path: " + resourcesPath);
                return null;
            }

            return this.Spawn(resObj);
        }
        public void SpawnAsync(string resourcesPath, Action<GameObject> onFinish, string assetBundleName = "game_resources")
        {
            // The path gets the "Assets/ResourcesBundles/" prefix. onFinish receives the spawned
            // instance, or null when the loaded object is null.
            AssetBundleManager.LoadAssetAsync<GameObject>(assetBundleName, "Assets/ResourcesBundles/" + resourcesPath, (GameObject loadedObject) => 
            {
                onFinish(this.Spawn(loadedObject));
            });
        }

        /// <summary>
        /// If we want to spawn an object, first we want to know if there's an availableObj that we can reuse
        /// the reusable object is stored in the despawned
        /// </summary>
        public GameObject Spawn(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("Trying spawn NULL");
                return null;
            }

            // The first spawn of a prefab creates its pool.
            var targetPool = FindTargetPool(prefab) ?? AddPool(prefab);
            if (targetPool == null) 
                return null;

            return targetPool.Spawn(prefab);
        }

        /// <summary>
        /// Available For AssetBundles
        /// </summary>
        public T Spawn<T>(T prefab) where T : MonoBehaviour
        {
            if (prefab == null)
            {
                Debug.LogError("Trying spawn NULL");
                return null;
            }
            GameObject gameObject = prefab.gameObject;
            var targetPool = FindTargetPool(gameObject) ?? AddPool(gameObject);
            if (targetPool == null) return null;

            GameObject instance = targetPool.Spawn(gameObject);
            return instance.GetComponent<T>();
        }

        public bool IsSpawned(GameObject go)
        {
            // Scans the spawned list of every pool in turn.
            return pools.Any(pool => pool.spawned.Contains(go));
        }

        /// <summary>
        /// If we want to spawn an object, first we want to know if there's an availableObj that we can reuse
        /// the reusable object is stored in the despawned
        /// </summary>
        public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion? rotation = null)
        {
            if (prefab == null)
            {
                Debug.LogError("[SmartPool] -> Trying spawn NULL");
                return null;
            }

            Transform trans = this.Spawn(prefab).transform;
            // Position and rotation are set in world space; no rotation gives the identity.
            trans.position = position;
            trans.rotation = rotation ?? Quaternion.identity;

            return trans.gameObject;
        }

        public GameObject Spawn(GameObject prefab, Transform parent, Vector3 localScale)
        {
            if (prefab == null)
            {
                Debug.LogError("Trying spawn NULL");
                return null;
            }

            Transform trans = this.Spawn(prefab).transform;
            if (parent == null)
                Debug.LogWarning("Null parent");
            // SetParent keeps the world position, so only the scale is set locally. A null parent
            // moves the object to the scene root.
            trans.SetParent(parent);
            trans.localScale = localScale;

            return trans.gameObject;
        }

        public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent, Vector3 localScale)
        {
            if (prefab == null)
            {
                Debug.LogError("[SmartPool] -> Trying spawn NULL");
                return null;
            }

            // Position is applied before parenting, and SetParent keeps world placement, so the
            // given position and rotation stay in world space.
            Transform trans = this.Spawn(prefab, position, rotation).transform;
            trans.SetParent(parent);
            trans.localScale = localScale;

            return trans.gameObject;
        }

        public void Despawn(GameObject go)
        {
            if (go == null)
            {
                Debug.LogError("TRY TO DESPAWN NULL");
                return;
            }
            // An object with no matching pool gets a new pool and goes straight into its despawned
            // list, so it is reused on the next spawn of that name.
            var targetPool = FindTargetPool(go) ?? AddPool(go);

            targetPool.Despawn(go);
        }
        public void Despawn(GameObject go, float time)
        {
            // WaitForSeconds uses scaled time, so a zero Time.timeScale holds the despawn back.
            // The coroutine runs on this manager, not on the object.
            StartCoroutine(DespCor(go, time));
        }
        IEnumerator DespCor(GameObject go, float time)
        {
            yield return new WaitForSeconds(time);
            Despawn(go);
        }
        /// <summary>
        /// Despawn all from all pools
        /// </summary>
        public void DespawnAll()
        {
            var poolsClone = pools.ToArray();
            foreach (var pool in poolsClone)
                pool.DespawnAll();
        }

        /// <summary>
        /// Despawn from all pools
        /// </summary>
        public void DespawnAll(Transform parent)
        {
            if (parent == null)
            {
                Debug.LogError("Cant Despawn by Null Parent.");
                return;
            }
            var poolsClone = pools.ToArray();
            foreach (var pool in poolsClone)
                pool.DespawnAll(parent);
        }

        /// <summary>
        /// Despawn from all pools where objects in list
        /// </summary>
        public void DespawnAll(List<GameObject> list)
        {
            // An empty list returns before any pool is visited.
            if (list.Count == 0)
                return;

            foreach (var pool in pools)
                pool.DespawnAll(list);
        }

        /// <summary>
        /// If target instance is not found, we create a pool and add it to the group (our target isntance is the parent of all pools - we keep our hierrachy tidy).
        /// </summary>
        Pool AddPool(GameObject prefab)
        {
            if (prefab == null)
                return null;

            // Each pool gets a child object named after the prefab under this manager. Despawned
            // objects are parented there.
            GameObject groupObj = new GameObject(prefab.name);
            var grTrans = groupObj.transform;
            grTrans.SetParent(this.transform);
            var pool = new Pool(prefab, grTrans);
            pools.Add(pool);
            return pool;
        }

        List<Pool> pools = new List<Pool>();
    }
}
