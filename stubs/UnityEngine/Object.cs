// Stand-in for the Unity engine's object model (outside code, not the real engine): objects that compare as null once
// destroyed, GameObjects with components, Instantiate with reference remapping, and MonoBehaviour coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                EngineHost.ScheduleDestroy(obj, t);
            }
        }

        /// <summary>
        /// The body is empty, so this call has no effect here, unlike Unity, which keeps the object
        /// when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        /// <summary>
        /// Clones the whole hierarchy of a GameObject (or of a component's GameObject). Serialized fields are copied, and
        /// references to objects inside the cloned hierarchy point at the clones. Awake runs on the clone.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    Serialization.CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (!clone.IsAsset)
            {
                // Awake runs on every cloned behaviour here, even one under an inactive object,
                // unlike Unity, which waits until the object is first active.
                foreach (var c in map.Values.OfType<MonoBehaviour>().ToList())
                {
                    c.Awaken();
                }
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source._components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                }
            }
            foreach (var child in source.transform._children)
            {
                CloneTree(child.gameObject, map).transform.SetParentLocal(go.transform);
            }
            return go;
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            // Only the name is returned here, unlike Unity, which appends the type in parentheses.
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _isAsset;
        [NonSerialized] internal bool _activeSelf = true;
        public int layer;
        /// <summary>
        /// A plain field accepts any string here, unlike Unity, where assigning a tag that is not
        /// defined throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            EngineHost.AllObjects.Add(this);
        }

        public GameObject() : this("New Game Object")
        {
        }

        public Transform transform { get { return (Transform)_components[0]; } }

        public bool activeSelf { get { return _activeSelf; } }

        public void SetActive(bool value)
        {
            // Only the flag changes here, unlike Unity, which also sends OnEnable or OnDisable to
            // the object's behaviours.
            _activeSelf = value;
        }

        /// <summary>An asset (prefab) or anything under one never gets messages.</summary>
        internal bool IsAsset
        {
            get
            {
                for (var t = transform; t != null; t = t._parent)
                {
                    if (t.gameObject._isAsset) return true;
                }
                return false;
            }
        }

        /// <summary>Alive, active up its chain and not part of an asset.</summary>
        internal bool IsLive
        {
            get
            {
                if (_destroyed) return false;
                for (var t = transform; t != null; t = t._parent)
                {
                    var go = t.gameObject;
                    if (go._isAsset || !go._activeSelf || go._destroyed) return false;
                }
                return true;
            }
        }

        internal Component Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
            Serialization.FillDefaults(c);
            // Awake runs here even when the object is inactive, unlike Unity, which delays it
            // until the object is active.
            if (c is MonoBehaviour mb && !IsAsset)
            {
                mb.Awaken();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t && !c._destroyed) return t;
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list)
        {
            // Inactive objects are still searched, so these calls act as Unity's do with
            // includeInactive set to true, not as its default, which skips them.
            if (go._destroyed) return;
            list.AddRange(go._components.Where(c => !c._destroyed).OfType<T>());
            foreach (var child in go.transform._children)
            {
                Collect(child.gameObject, list);
            }
        }

        public static GameObject Find(string name)
        {
            return EngineHost.AllObjects.FirstOrDefault(go => go.IsLive && go.name == name);
        }

        /// <summary>Calls the named method with the argument on every behaviour of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var mb in _components.OfType<MonoBehaviour>().ToList())
            {
                EngineHost.Send(mb, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public Collider2D collider2D { get { return _gameObject.GetComponent<Collider2D>(); } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, unlike Unity's enabled property, so setting it sends no OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal sealed class CoroutineState
        {
            public IEnumerator Routine;
            public string Name;
            public int ResumeFrame;
            public float ResumeTime;
            public bool AtEndOfFrame;
        }

        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal readonly List<CoroutineState> _coroutines = new List<CoroutineState>();
        [NonSerialized] internal readonly List<KeyValuePair<float, string>> _invokes = new List<KeyValuePair<float, string>>();

        internal void Awaken()
        {
            if (_awoken) return;
            _awoken = true;
            EngineHost.Send(this, "Awake");
        }

        /// <summary>
        /// Returns void here, unlike Unity, which returns a Coroutine that can be yielded or passed
        /// to StopCoroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            StartCoroutine(routine, null);
        }

        public void StartCoroutine(string methodName)
        {
            var m = Serialization.FindMethod(GetType(), methodName, 0);
            StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
        }

        private void StartCoroutine(IEnumerator routine, string name)
        {
            var state = new CoroutineState { Routine = routine, Name = name };
            _coroutines.Add(state);
            Advance(state);
        }

        public void StopCoroutine(string methodName)
        {
            _coroutines.RemoveAll(c => c.Name == methodName);
        }

        /// <summary>Runs the routine to its next yield and records when it wants to go on.</summary>
        internal void Advance(CoroutineState state)
        {
            bool more;
            try
            {
                more = state.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                _coroutines.Remove(state);
                return;
            }
            var y = state.Routine.Current;
            state.AtEndOfFrame = y is WaitForEndOfFrame;
            state.ResumeFrame = state.AtEndOfFrame && !EngineHost.InEndOfFrame ? Time.frameCount : Time.frameCount + 1;
            state.ResumeTime = y is WaitForSeconds w ? Time.time + w.Seconds : float.NegativeInfinity;
        }

        public void Invoke(string methodName, float time)
        {
            _invokes.Add(new KeyValuePair<float, string>(Time.time + time, methodName));
        }
    }

    /// <summary>How the stand-in copies serialized fields, as Unity's serialization would.</summary>
    internal static class Serialization
    {
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();

        /// <summary>The method declared nearest the most derived class, whatever its access.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = type.FullName + ":" + name + ":" + parameterCount;
            if (Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            }
            return Methods[key] = found;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>Serialized lists and arrays are never null on a new component.</summary>
        internal static void FillDefaults(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                if (f.FieldType.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(target, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
            FillDefaults(target);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (!type.IsValueType && type.IsSerializable)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
