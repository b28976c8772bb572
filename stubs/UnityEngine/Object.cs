// Stand-in for the Unity engine's Object: null-equality of destroyed objects, Instantiate, Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized]
        internal bool _destroyed;
        private string _name = string.Empty;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        private static bool IsNull(Object o)
        {
            return (object)o == null || o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroy ends the object after the current frame's updates; DestroyImmediate ends it now.
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                EngineLoop.PendingDestroys.Add(obj);
            }
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        // Objects are not unloaded with a scene here.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                EngineLoop.DestroyNow(obj);
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineLoop.Objects.ToArray())
            {
                Component c = go.activeInHierarchy ? go.GetComponent(type) : null;
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            // The copy of a hierarchy is built first, its fields copied with references inside the
            // hierarchy mapped to the copies, and only then do its components wake up.
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";
            foreach (Transform t in root.transform.Subtree())
            {
                if (t.gameObject.activeInHierarchy)
                {
                    EngineLoop.Activate(t.gameObject);
                }
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            for (int i = 1; i < source._components.Count; i++)
            {
                map[source._components[i]] = go.AddComponentSilently(source._components[i].GetType());
            }
            foreach (Transform child in source.transform)
            {
                Transform copy = CloneTree(child.gameObject, map).transform;
                copy._parent = go.transform;
                go.transform._children.Add(copy);
            }
            return go;
        }

        // Serialized fields as the engine sees them: public or [SerializeField], not static,
        // readonly, [NonSerialized], a delegate or a generic other than List. The engine's own
        // classes keep all their fields.
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && (!f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Namespace == "UnityEngine");
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, Copy(f.GetValue(source), map));
            }
        }

        // References into the copied hierarchy point at the copies; arrays and lists are new.
        private static object Copy(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : value;
            }
            if (value is Array)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(value.GetType().GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(Copy(source.GetValue(i), map), i);
                }
                return array;
            }
            if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    list.Add(Copy(item, map));
                }
                return list;
            }
            // Any other value, including an instance of a plain class, is assigned as is, so the
            // original and the copy share that instance; Unity serializes a [Serializable] class
            // field by value, so its copy gets an instance of its own.
            return value;
        }
    }
}
