using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace GALMEZA.Patterns
{
    /// <summary>
    /// Моно синглетон, который при отсутствии экземпляра загружает сцену Name и открывает объект из любого места как Instance
    /// </summary>
    public abstract class Portable<T>: MonoBehaviour where T: MonoBehaviour
    {
        /// <summary>
        /// One-shot handler keyed to this type's Name. It caches the T found in that scene,
        /// unsubscribes itself and clears _isLoading.
        /// </summary>
        static UnityAction<Scene, LoadSceneMode> _sceneLoaded = (sc, mode) => {
            if (sc.name == Name)
            {
                SceneManager.sceneLoaded -= _sceneLoaded;
                _instance = FindObjectOfType<T>();
                Debug.LogWarning("[SceneLoader] Instance Loading Scene Finished!");
                _isLoading = false;
            }
        };
        
        private static bool _isLoading = false;
        
        /// <summary>
        /// Static per closed type T. It must be set before the first Instance access, because that
        /// access loads the scene with this name.
        /// </summary>
        public static string Name { get; set; }
        
        public static T Instance
        {
            get 
            {
                // Once any copy is destroyed or the app quits, Instance returns null for the rest
                // of the run and never reloads the scene.
                if (_applicationIsQuitting)
                {
                    Debug.Log(typeof(T) + " [Singleton] is already destroyed. Please check HasInstance first before accessing instance in destructor.");
                    return null;
                }
                
                
                // Returns null until the scene has loaded, and _isLoading stops repeated loads.
                // _instance is assigned only by _sceneLoaded, so a T placed in another scene is
                // not picked up.
                if (_instance == null && !_isLoading)
                {
                    _isLoading                        = true;
                    SceneManager.sceneLoaded         += _sceneLoaded;
                    SceneManager.LoadScene(Name,LoadSceneMode.Additive);
                    Debug.LogWarning($"[SceneLoader] Instance Loading Scene : {Name}");
                }
                return _instance; 
            }
        } 
        
        private static bool _applicationIsQuitting = false;
        /// <summary>
        /// </summary>
        /// <returns> Проверяет в состоянии ли элемент Sindleton</returns>
        public static bool HasInstance { get { return _instance != null; } }
        /// <summary>
        /// </summary>
        /// <returns> Уничтожен ли элемент</returns>
        public static bool                IsDestroyed {  get { return _applicationIsQuitting && _instance == null; } }
        private static T _instance = null;

        /// <summary>
        /// Переопределение методов. Для перегрузки создайте аналогичный
        /// не забудьте про вызов класна предка (base)
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Destroying any copy clears the shared reference and sets the quitting flag.
            _instance = null;
            _applicationIsQuitting = true;
        }
        /// <summary>
        /// Этот метод вызываеться при закрытии проекта
        /// </summary>
        protected virtual void OnApplicationQuit()
        {
            _instance = null;
            _applicationIsQuitting = true;
        }

        
    }
  /// <summary>
    /// Моно синглетон, который ищет или создает объект и открывает его из любого места как Instance
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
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
                // Finds an existing T; otherwise it creates a new GameObject named after the type.
                if (_instance == null)
                {
                    _instance = (T) FindObjectOfType(typeof(T));
                    if (_instance == null)
                    {
                        _instance      = new GameObject().AddComponent<T>();
                        _instance.gameObject.name = _instance.GetType().Name;
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// </summary>
        /// <returns> Проверяет в состоянии ли элемент Sindleton</returns>
        public static bool HasInstance { get { return !IsDestroyed; } }

        /// <summary>
        /// Замена Awake.
        /// Не забудь-те о base.Awake() при перегрузке
        /// </summary>
        public virtual void Awake()
        {
            // There is no duplicate check: the most recently awakened copy becomes Instance.
            _instance = this as T;
        }

        /// <summary>
        /// Переопределение методов. Для перегрузки создайте аналогичный
        /// не забудьте про вызов класна предка (base)
        /// </summary>
        protected virtual void OnDestroy()
        {
            _instance              = null;
            applicationIsQuitting = true;
        }
        /// <summary>
        /// Этот метод вызываеться при закрытии проекта
        /// </summary>
        protected virtual void OnApplicationQuit()
        {
            _instance              = null;
            applicationIsQuitting = true;
        }
    }
}
