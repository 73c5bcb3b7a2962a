using System;
using UnityEngine;
using Object = UnityEngine.Object; // to distinguish it from System.Object

namespace GALMEZA.Portable.Singletons
{
    /// <summary> Singleton Template class from extension web site
    /// </summary>
    /// <typeparam name="T"> MonoBehaviour синглтон</typeparam>  
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : Component
    {
        // check to see if we're about to be destroyed.
        private static bool _isDestroyed = false;
        public         bool DontDestroy;
        private static T    _instance;
        public         bool Singleton = true;

        // Main accessor for our instance
        public static T Instance
        {
            // Finds an existing T but never creates one; returns null when none exists in the
            // loaded scenes.
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                }
                return _instance;
            }
            set { _instance = value; }
        }

        /// <summary>
        /// </summary>
        /// <returns> Проверяет в состоянии ли элемент Sindleton</returns>
        public static bool HasInstance { get { return _instance != null; } }


        public virtual void Awake()
        {
            if (_instance != null && _instance != this)
            {
                
                
                Debug.LogWarning("[" + typeof(T).Name + "] Multiple Singletons!");
                
                // With Singleton true, the newer copy replaces the old one, whose component is
                // destroyed, and goes on to DontDestroyOnLoad and OnAwake below. Otherwise the
                // newcomer destroys its own component and returns.
                if (Singleton)
                {
                    Debug.LogWarning("[" + typeof(T).Name + "] Set New!");
                    Destroy(_instance);
                    _instance = this as T;   
                }
                else
                {
                    Debug.LogWarning("[" + typeof(T).Name + "] Destroy Copy!");
                    Destroy(this);
                    return;
                }
            }

            if (Singleton)
            {
                _instance = this as T;
            }
            if (Application.isPlaying && DontDestroy)
            {
                DontDestroyOnLoad(gameObject);
            }
            OnAwake();
        }

        /// <summary>
        ///  On destroy
        /// </summary>
        protected void OnDestroy()
        {
            // Runs for any copy, including one replaced in Awake, so it clears _instance even
            // then; the getter then re-finds through FindObjectOfType.
            _isDestroyed = true;
            _instance    = null;
            OnReleaseResource();
        }


        #region Event Handlers

        /// <summary>
        /// Specialization point for subclasses
        /// </summary>
        protected virtual void OnAwake()
        {
            // specialization point
        }

        /// <summary>
        ///  On release resource
        /// </summary>
        protected virtual void OnReleaseResource()
        {
            // specialization point for subclasses
        }
        #endregion
    }
}
