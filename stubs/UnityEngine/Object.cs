// Stand-in for UnityEngine.Object: names, instance ids, Unity's null rules for destroyed objects,
// Destroy, DontDestroyOnLoad, FindObjectOfType and Instantiate (cloning a whole GameObject hierarchy
// with its components' serialized fields, references inside the clone pointing at the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        static int _nextId;
        readonly int _id = System.Threading.Interlocked.Increment(ref _nextId);
        internal bool _destroyed;
        string _name;

        public virtual string name { get => _name ?? GetType().Name; set => _name = value; }
        public int GetInstanceID() => _id;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => _id;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Passing a child object moves its whole root hierarchy in this stub. Unity takes only
            // root objects, or components on them, and logs a warning for anything else.
            go.transform.root.gameObject.MoveToScene(EngineHost.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        /// <summary>
        /// Only GameObjects given by EngineHost.LiveObjects and their components are searched here,
        /// so a ScriptableObject or other non-scene object is never found. Unity also returns such
        /// objects when they are loaded.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                // When the asked type is Object itself, each GameObject is added and its
                // components are skipped, so FindObjectsOfType<Object>() returns no components
                // here, whereas Unity returns them too.
                if (type.IsAssignableFrom(typeof(GameObject))) { result.Add(go); continue; }
                foreach (var c in go._components)
                    if (Alive(c) && type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, null, null, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, position, rotation, parent);
        public static Object Instantiate(Object original) => Clone(original, null, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation, null);

        static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            // An original that is neither a ScriptableObject, a GameObject nor a Component, such
            // as a Mesh, fails this cast in this stub, while Unity clones such assets.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clones = new List<GameObject>();
            GameObject root = null;
            EngineHost.Build(() =>
            {
                root = CloneHierarchy(source, map, clones);
                root.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            });
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map, List<GameObject> clones)
        {
            var go = new GameObject(src.name, src.activeSelf);
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            clones.Add(go);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src.transform] = go.transform;
            foreach (var c in src._components)
            {
                if (c is Transform || !Alive(c)) continue;
                var copy = go.AddComponentRaw(c.GetType());
                map[c] = copy;
            }
            foreach (Transform child in src.transform)
                CloneHierarchy(child.gameObject, map, clones).transform.SetParent(go.transform, false);
            return go;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

        internal static IEnumerable<FieldInfo> AllFieldsOf(Type t) => AllFields(t);
        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in AllFields(from.GetType()))
                if (IsSerialized(f) || from is Component && f.DeclaringType.Assembly == typeof(Object).Assembly)
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = v.GetType();
            // A class without [Serializable] is passed on by reference here, so the clone shares
            // the original's instance. Unity does not serialize such a field, and the clone keeps
            // its own initial value.
            if (type.IsPrimitive || type.IsEnum || !type.IsSerializable) return v;
            object clone = type.IsValueType ? v : Activator.CreateInstance(type, true);
            if (type.IsValueType && type.Namespace == "UnityEngine") return v;
            foreach (var f in AllFields(type))
                if (!f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly) f.SetValue(clone, CopyValue(f.GetValue(v), map));
            return clone;
        }
    }


    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.SendMessage(so, "Awake");
            EngineHost.SendMessage(so, "OnEnable");
            return so;
        }
    }
}
