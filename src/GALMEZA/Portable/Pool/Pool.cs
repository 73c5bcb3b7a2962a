/*
 * Keeps instances of one prefab in two lists, spawned and despawned, and reuses an inactive
 * instance before creating a new one. Each new instance is named after the pool, and Spawn finds
 * reusable objects by comparing that name with the prefab's, so the two must match. Despawn
 * deactivates an object and parents it under root. The DespawnAll variants loop over a copy of
 * spawned because Despawn removes from it while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GALMEZA.Portable.Pool
{
    public class Pool
    {
        string _poolName = string.Empty;
        public string poolName { 
            get {
                // Filled lazily from the prefab, or "None" when there is none; the constructor
                // normally sets it already.
                if (_poolName == string.Empty)
                {
                    _poolName = prefab == null ? "None" : prefab.name;
                }
                return _poolName; 
            } 
        }
        public GameObject prefab;
        public Transform root;
        public List<GameObject> despawned = new List<GameObject>();
        public List<GameObject> spawned = new List<GameObject>();

        public Pool(GameObject prefab, Transform root)
        {
            this.root = root;
            this.prefab = prefab;
            _poolName = prefab.name;
        }

        /// <summary>
        /// Spawn manager
        /// </summary>
        public GameObject Spawn(GameObject prefab)
        {
            // When no inactive instance matches, a fresh one is created; the Remove is then
            // harmless, as the new object is not in despawned.
            GameObject reusedObject = Find(prefab, despawned) ?? AddNewObject(prefab);
 
            despawned.Remove(reusedObject);
            spawned.Add(reusedObject);
            reusedObject.SetActive(true);
            return reusedObject;
        }

        static T Find<T>(T prefab, List<T> source) where T : UnityEngine.Object
        {
            // Filters into a new local list, so destroyed entries stay in despawned but are never
            // returned.
            source = source.Where(x => x != null).ToList();
            return source.FirstOrDefault(obj => obj.name == prefab.name);
        }

        public void Despawn(GameObject go)
        {
            // The object is added to despawned even if it was never spawned from this pool.
            // Reparenting to root gathers inactive objects under the pool's group.
            go.SetActive(false);
            despawned.Add(go);
            spawned.Remove(go);
            go.transform.SetParent(root);
        }

        public void DespawnAll()
        {
            // Objects destroyed elsewhere are skipped.
            var spawnedObjs = spawned.ToArray();
            foreach (var each in spawnedObjs)
                if (each != null)
                    this.Despawn(each);
        }

        /// <summary>
        /// Despawn all from pool, 
        /// </summary>
        /// <param name="parent">where item.parent == parent</param>
        public void DespawnAll(Transform parent)
        {
            var spawnedObjs = spawned.ToArray();
            for (int i = 0; i < spawnedObjs.Length; i++)
            {
                if (spawnedObjs[i] != null)
                {
                    // Only direct children of parent match; deeper descendants stay spawned.
                    if (spawnedObjs[i].transform.parent == parent)
                    {
                        this.Despawn(spawnedObjs[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Despawn all from pool 
        /// </summary>
        /// <param name="objects">where objects contains transform</param>
        public void DespawnAll(List<GameObject> objects)
        {
            if (objects == null)
            {
                Debug.LogError("Cant Despawn by Null Parent.");
                return;
            }
            var spawnedObjs = spawned.ToArray();
            for (int i = 0; i < spawnedObjs.Length; i++)
            {
                // Objects absent from spawned are ignored even if they appear in the list.
                if (objects.Contains(spawnedObjs[i]))
                {
                    this.Despawn(spawnedObjs[i]);
                }
            }
        }

        /// <summary>
        /// Add new object to Pool 
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        GameObject AddNewObject(GameObject go)
        {
            if (go == null)
            {
                return null;
            }

            var reused = GameObject.Instantiate(go);
            // Instantiate would otherwise add "(Clone)" to the name, and the pool name lets Find
            // match this instance later.
            reused.name = this.poolName;
            return reused;
        }
        /// <summary>
        /// Add new object to Pool 
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        T AddNewObject<T>(T go) where T : MonoBehaviour
        {
            var reused = GameObject.Instantiate(prefab).GetComponent<T>();
            reused.gameObject.name = this.poolName;
            return reused;
        }
    }
}
