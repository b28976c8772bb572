// Stand-in for the Unity engine's attributes and plain components (camera, colliders, renderers, sound, animation, particles, physics, GUI, device calls); they hold what is set and draw or play nothing.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public class Camera : Behaviour
    {
        private float _aspect = -1;

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        // The first active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.Objects)
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && go.tag == "MainCamera" && c.isActiveAndEnabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        public float aspect
        {
            get { return _aspect > 0 ? _aspect : (float)Screen.width / Screen.height; }
            set { _aspect = value; }
        }

        // Screen pixels to the plane seen by an orthographic camera, at depth z from it.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The orthographic field is not read, so a perspective camera is mapped as if it were
            // orthographic here; Unity projects through the perspective frustum for such a camera.
            float halfHeight = orthographicSize;
            Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * halfHeight * aspect, (p.y / Screen.height * 2 - 1) * halfHeight, p.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.rotation * Vector3.forward);
        }

        // Nothing is rendered, so what the game shoots through a camera comes out blank.
        public void Render()
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            // This always misses with an empty hit here, whereas Unity tests the ray against this
            // collider's shape up to the given distance.
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); }
        }
    }

    public class Renderer : Component
    {
        [NonSerialized]
        private bool _ownMaterial;

        public bool enabled = true;
        public Material sharedMaterial;

        // Reading material gives this renderer its own copy of the shared material, once.
        public Material material
        {
            get
            {
                if (!_ownMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    _ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get { return false; } }

        public void Play()
        {
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // This always reports no hit here, unlike Unity, which casts the ray against the
            // colliders in the scene.
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
        }

        public static bool Button(string text)
        {
            return false;
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }
    }

    public static class Network
    {
        public static string proxyIP { get { return string.Empty; } }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            return 0;
        }
    }
}
