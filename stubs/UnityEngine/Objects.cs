// Stand-in for the game engine's object model: objects, game objects and their components.
// Written from the calls the game's scripts make; nothing is rendered and no physics runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Takes effect at once, whereas the engine destroys the object only after the current
        /// update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is null) return;
            obj.destroyed = true;
            if (obj is GameObject go)
                foreach (var c in go.components) c.destroyed = true;
            else if (obj is Component c)
                c.gameObject.components.Remove(c);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            if (obj is GameObject go) go.keep = true;
            else if (obj is Component c) c.gameObject.keep = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be cloned here and a component throws an InvalidCastException,
            // while the engine clones the component along with its game object.
            var source = (GameObject)original;
            var copy = new GameObject(source.name + "(Clone)");
            copy.components.Clear();
            foreach (var c in source.components)
                copy.Attach(c.Clone());
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in copy.components.ToList()) Engine.Call(c, "Awake");
            return copy;
        }
    }

    public enum PrimitiveType { Sphere, Cube }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, asset;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public Transform transform => GetComponent<Transform>();
        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public NetworkView networkView => GetComponent<NetworkView>();

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            Engine.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component =>
            components.OfType<T>().FirstOrDefault(c => !c.destroyed);

        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(c, methodName, value);
        }

        /// <summary>
        /// Matches the exact name only, while the engine also accepts hierarchy paths with slashes.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.Live().FirstOrDefault(g => g.name == name);

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<Renderer>();
            // Every primitive gets a box collider here, a sphere included, where the engine gives
            // a sphere a SphereCollider.
            go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.renderer;
        public Rigidbody rigidbody => gameObject.rigidbody;
        public Collider collider => gameObject.collider;
        public NetworkView networkView => gameObject.networkView;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);

        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Engine.Call(so, "Awake");
            return so;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        public Material() { }

        internal Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        Material _material;
        bool _own;

        public Material material
        {
            get
            {
                if (!_own) _material = _material is null ? new Material() : new Material(_material);
                _own = true;
                return _material;
            }
            set { _material = value; _own = false; }
        }

        internal override Component Clone()
        {
            var copy = (Renderer)base.Clone();
            copy._own = false;
            return copy;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider { }

    public class Camera : Behaviour
    {
        public Rect pixelRect { get; set; } = new Rect(0, 0, Screen.width, Screen.height);
        public float orthographicSize { get; set; } = 5f;
        public float aspect => pixelRect.width / pixelRect.height;

        public static Camera[] allCameras =>
            Engine.Live().Select(g => g.GetComponent<Camera>()).Where(c => c != null).ToArray();

        /// <summary>
        /// Found by the game object's name, while the engine returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => allCameras.FirstOrDefault(c => c.gameObject.name == "Main Camera");

        /// <summary>
        /// Treats the camera as orthographic and unrotated, while the engine's projection also
        /// follows the camera's rotation and perspective settings.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = p - transform.position;
            return new Vector3(pixelRect.x + (d.x / (orthographicSize * aspect) + 1) * 0.5f * pixelRect.width,
                               pixelRect.y + (d.y / orthographicSize + 1) * 0.5f * pixelRect.height, d.z);
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public enum TextureFormat { RGBA32 }

    public class Font : Object { }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out var asset)) return asset;
            // A path that is not found gives null only when no type is given, and for other types
            // this stub makes a named placeholder, while the engine returns null.
            if (type == typeof(Object)) return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = path;
            return placeholder;
        }

        /// <summary>
        /// Always yields a new Font named after path, whatever type is asked for.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path) => new Font { name = path };
    }

    public sealed class WaitForFixedUpdate { }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Func<bool> ready;
        internal bool done;

        internal void Step()
        {
            try { done = !routine.MoveNext(); }
            catch (Exception e) { Console.Error.WriteLine(e); done = true; }
            if (done) return;
            int frame = Engine.frame;
            float until = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            var www = routine.Current as WWW;
            ready = () => www != null ? www.isDone : Engine.frame > frame && Time.time >= until;
        }
    }
}
