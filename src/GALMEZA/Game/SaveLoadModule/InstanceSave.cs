/*
 * Gives a scene object an integer id that, together with its scene name, keys its saved data; the
 * id comes from the GameObject's instance ID when first needed and is kept in a serialized field.
 */
using System;
using UnityEngine;

namespace GALMEZA.Game.SaveLoadModule
{
    public class InstanceSave : MonoBehaviour, IInstanceSave
    {
        [SerializeField]
        public int _handlerId;

        [SerializeField]
        string _scene;

        public int HandlerId
        {
            get
            {
                if (_handlerId == 0)
                    InitializeHandler();
                return _handlerId;
            }
            set { _handlerId = value; }
        }

        public string Scene
        {
            get { return _scene; }
            set { _scene = value; }
        }

        [ContextMenu("Initialize In Editor")]
        public virtual void InitializeEditor()
        {
            InitializeHandler();
        }

        /// <summary>
        /// An id already set is kept, while the scene name is refreshed on every call. When
        /// extraPredicate reports the id as taken it is raised by one; the predicate is asked only
        /// once.
        /// </summary>
        public virtual void InitializeHandler(Predicate<int> extraPredicate = null)
        {
            if (_handlerId == 0)
            {
                _handlerId = gameObject.GetInstanceID();
            }
            _scene = gameObject.scene.name;

            if (extraPredicate != null)
                if (extraPredicate(_handlerId))
                    _handlerId++;
        }
    }
}
