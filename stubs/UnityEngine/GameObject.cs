// Stand-in for the Unity engine's GameObject: components, activation, tags and Find over the live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        /// <summary>
        /// Any string is accepted as a tag, where Unity throws for a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            AddComponentSilently(typeof(Transform));
            EngineLoop.Objects.Add(this);
        }

        public Transform transform { get { return (Transform)_components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !_destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public void SetActive(bool value)
        {
            if (value != _activeSelf)
            {
                EngineLoop.ChangeActivity(this, () => _activeSelf = value);
            }
        }

        internal Component AddComponentSilently(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            EngineLoop.Register(c);
            return c;
        }

        // As the engine does, required components come first, and an active object's new
        // behaviour gets Awake and OnEnable at once.
        public T AddComponent<T>() where T : Component
        {
            // Only the first type of each RequireComponent is added. Unity also adds its second
            // and third types.
            foreach (RequireComponent r in typeof(T).GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null)
                {
                    Activate(AddComponentSilently(r.m_Type0 == typeof(Collider) ? typeof(BoxCollider) : r.m_Type0));
                }
            }
            return (T)Activate(AddComponentSilently(typeof(T)));
        }

        private Component Activate(Component c)
        {
            if (activeInHierarchy)
            {
                EngineLoop.Activate(c);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            return _components.Find(c => c.GetType().Name == type && !c._destroyed);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in _components)
            {
                if (c is T && !c._destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            foreach (Transform t in transform.Subtree())
            {
                Component c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent(type) : null;
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            foreach (Transform t in transform.Subtree())
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    result.AddRange(t.gameObject.GetComponents<T>());
                }
            }
            return result.ToArray();
        }

        // Calls the named method, at any access level, on every behaviour of this object.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    EngineLoop.SendWithOptionalArgument(c, methodName, value);
                }
            }
        }

        public static GameObject Find(string name)
        {
            // Only a whole name is matched. Unity also accepts a path of names separated by "/",
            // which finds nothing here unless an object carries that exact name.
            return EngineLoop.Objects.Find(go => go.name == name && go.activeInHierarchy);
        }
    }
}
