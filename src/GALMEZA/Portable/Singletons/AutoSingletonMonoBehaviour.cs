using System;
using UnityEngine;
using Object = UnityEngine.Object;	// to distinguish it from System.Object

namespace GALMEZA.Portable.Singletons
{
    /// <summary>
    /// Be aware this will not prevent a non singleton constructor
    ///   such as `T myT = new T();`
    /// To prevent that, add `protected T () {}` to your singleton class.
    /// 
    /// As a note, this is made as MonoBehaviour because we need Coroutines.
    /// </summary>

    /// <summary>
    /// Создает класы автоматически на сцене, удаляет если дубликат
    /// </summary>
    /// <typeparam name="T"> MonoBehaviour синглтон</typeparam>
    public class AutoSingletonMonoBehaviour<T> : MonoBehaviour where T : Component
    {
        public virtual bool DontDestroy { get; set; }
        public          bool Singleton  = true;

        // check to see if we're about to be destroyed.
        private static bool _isDestroyed = false;

        private static T _instance;

        /// <summary>
        /// Finds an existing T or creates a GameObject named "~" plus the type name. After any copy
        /// has been destroyed, creation stops and Instance can return null.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                if (_instance == null && !_isDestroyed)
                {
                    GameObject go = new GameObject("~" + typeof(T).Name);
                    _instance = go.AddComponent<T>();
                }

                return _instance;
            }
        }

        public static bool HasInstance
        {
            get { return _instance != null; }
        }

        // Awake override
        public virtual void Awake()
        {
            // A duplicate removes only its component, leaving its GameObject, and skips OnAwake.
            if (_instance != null && _instance != this)
            {
                Debug.LogWarning("Instance Destroy:  " + typeof(T).Name);
                Destroy(this);

                return;
            }

            // With Singleton false this copy is not registered, although Instance can still find
            // it through FindObjectOfType.
            if (Singleton)
            {
                _instance = this as T;
            }


            // DontDestroyOnLoad applies only in play mode.
            if (Application.isPlaying && DontDestroy)
            {
                DontDestroyOnLoad(gameObject);
            }

            OnAwake();
        }

        /// <summary>
        /// Subclasses should extend OnReleaseResource. A subclass that declares its own OnDestroy
        /// replaces this one, and _isDestroyed is then never set.
        /// </summary>
        protected void OnDestroy()
        {
            _isDestroyed = true;
            OnReleaseResource();
        }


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
    }
}
