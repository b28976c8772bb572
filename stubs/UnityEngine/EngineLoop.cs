// Stand-in for the Unity engine's player loop: the live objects, the messages sent by name, and the frame that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> PendingDestroys = new List<Object>();
        private static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> MethodCache = new Dictionary<Tuple<Type, string, int>, MethodInfo>();

        // One frame: pending Starts, Update, coroutines, LateUpdate, then the objects destroyed
        // during the frame go (those destroyed between frames go first, as before the engine's
        // next Update).
        public static void RunFrame(float deltaTime = 1f / 30)
        {
            DestroyPending();
            Time.Advance(deltaTime);
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (!b._started && b._awoken && b.isActiveAndEnabled)
                {
                    b._started = true;
                    IEnumerator routine = Invoke(b, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            // Only Start, Update, coroutines and LateUpdate run in a frame. Unlike Unity's loop,
            // FixedUpdate, OnGUI, physics and rendering have no place here.
            SendToStarted("Update");
            RunCoroutines();
            SendToStarted("LateUpdate");
            DestroyPending();
        }

        private static void DestroyPending()
        {
            while (PendingDestroys.Count > 0)
            {
                Object pending = PendingDestroys[0];
                PendingDestroys.RemoveAt(0);
                DestroyNow(pending);
            }
        }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent. Unity would then disable and destroy every object,
            // but no OnDisable or OnDestroy follows here, and Reset afterwards marks the objects
            // destroyed without sending either.
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (b._awoken && !b._destroyed && b.gameObject.activeInHierarchy)
                {
                    Invoke(b, "OnApplicationQuit");
                }
            }
        }

        // Forgets every live object (they compare equal to null afterwards), the time and what
        // the code asked of the application.
        public static void Reset()
        {
            // No OnDisable or OnDestroy is sent, and running coroutines are dropped unfinished.
            foreach (GameObject go in Objects)
            {
                go._destroyed = true;
                go._components.ForEach(c => c._destroyed = true);
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            PendingDestroys.Clear();
            Time.Reset();
            Application.loadedLevelRequested = null;
            Application.quitRequested = false;
            Debug.ExceptionCount = 0;
            Debug.ErrorCount = 0;
            RenderTexture.active = null;
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (b._started && b.isActiveAndEnabled)
                {
                    Invoke(b, message);
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.IsReady())
                {
                    c.Step();
                }
            }
            Coroutines.RemoveAll(c => c._done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in Coroutines)
            {
                if (c._owner == owner && (methodName == null || c._methodName == methodName))
                {
                    c.Stop();
                }
            }
        }

        // The named method, at any access level, declared on the type or a base type, with as
        // many parameters as given.
        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            Tuple<Type, string, int> key = Tuple.Create(type, name, argCount);
            MethodInfo method;
            if (!MethodCache.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                }
                MethodCache[key] = method;
            }
            return method;
        }

        // Calls a message as the engine does: a missing method is no error, an exception is logged.
        internal static object Invoke(object target, string name)
        {
            MethodInfo method = FindMethod(target.GetType(), name, 0);
            return method == null ? null : Call(method, target, new object[0]);
        }

        private static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void SendWithOptionalArgument(object target, string name, object value)
        {
            MethodInfo method = FindMethod(target.GetType(), name, 1);
            if (method != null)
            {
                Call(method, target, new[] { value });
            }
            else
            {
                Invoke(target, name);
            }
        }

        // A new component: serialized arrays and lists are never null, as with the engine.
        internal static void Register(Component c)
        {
            foreach (FieldInfo f in Object.SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) == null && f.FieldType.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
                else if (f.GetValue(c) == null && f.FieldType.IsGenericType)
                {
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
            if (c is MonoBehaviour)
            {
                Behaviours.Add((MonoBehaviour)c);
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                Activate(c);
            }
        }

        // Awake the first time a behaviour's object is active, then OnEnable if it is enabled.
        internal static void Activate(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b._destroyed)
            {
                return;
            }
            if (!b._awoken)
            {
                b._awoken = true;
                Invoke(b, "Awake");
            }
            if (b.isActiveAndEnabled)
            {
                Invoke(b, "OnEnable");
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b._awoken && b.enabled && !b._destroyed)
                {
                    Invoke(b, "OnDisable");
                }
                if (b != null)
                {
                    StopCoroutines(b, null);
                }
            }
        }

        // Runs a change to the hierarchy or to an active flag, then sends the messages of the
        // objects whose activeInHierarchy changed.
        internal static void ChangeActivity(GameObject root, Action change)
        {
            List<Transform> subtree = root.transform.Subtree();
            bool[] before = subtree.Select(t => t.gameObject.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject go = subtree[i].gameObject;
                if (go.activeInHierarchy != before[i])
                {
                    if (before[i])
                    {
                        Deactivate(go);
                    }
                    else
                    {
                        Activate(go);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b != null && b._awoken && b.gameObject.activeInHierarchy)
            {
                Invoke(b, b.enabled ? "OnEnable" : "OnDisable");
            }
        }

        // OnDisable for what was active, OnDestroy for what was awake, then the object and all
        // below it compare equal to null.
        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Behaviour && ((Behaviour)component).isActiveAndEnabled)
                {
                    ((Behaviour)component).enabled = false;
                }
                EndComponent(component);
                component.gameObject._components.Remove(component);
                return;
            }
            // Other objects, such as textures, are only marked destroyed. Unity would also free
            // the asset.
            if (go == null)
            {
                obj._destroyed = true;
                return;
            }
            List<Transform> subtree = go.transform.Subtree();
            foreach (Transform t in subtree)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Deactivate(t.gameObject);
                }
            }
            foreach (Transform t in subtree)
            {
                foreach (Component c in t.gameObject._components.ToArray())
                {
                    EndComponent(c);
                }
                t.gameObject._destroyed = true;
                Objects.Remove(t.gameObject);
            }
            if (go.transform._parent != null)
            {
                go.transform._parent._children.Remove(go.transform);
            }
        }

        private static void EndComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && !b._destroyed)
            {
                StopCoroutines(b, null);
                if (b._awoken)
                {
                    Invoke(b, "OnDestroy");
                }
                Behaviours.Remove(b);
            }
            c._destroyed = true;
        }
    }
}
