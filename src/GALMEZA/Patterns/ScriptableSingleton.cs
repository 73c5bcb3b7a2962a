using UnityEngine;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// Реализация SY_Singleton <see cref="http://wiki.unity3d.com/index.php?title=ScriptableSingleton">Wuquiki</see>.
    /// </summary>
    public abstract class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        private static bool applicationIsQuitting = false;
        
        /// <summary>
        /// </summary>
        /// <returns> Уничтожен ли элемент</returns>
        public static bool IsDestroyed { get { return _instance == null; } }
        private static T _instance = null;
        /// <summary>
        /// Доступ к синглетон объекту
        /// </summary>
        public static T Instance
        {
            get
            {
                // Loads an asset named exactly as the type from a Resources folder. If there is
                // none, it creates a new in-memory instance that is not saved as an asset.
                if (_instance == null) _instance = Resources.Load<T>(typeof(T).Name);
                if (_instance == null) _instance = CreateInstance<T>();
                return _instance;
            }
        }

        /// <summary>
        /// </summary>
        /// <returns> Проверяет в состоянии ли элемент Sindleton</returns>
        public static bool HasInstance { get { return !IsDestroyed; } }

        protected virtual void OnDestroy()
        {
            _instance              = null;
            applicationIsQuitting = true;
        }
    }
}
