// Stand-in for UnityEngine, the Unity engine: a plain replacement without rendering. It holds the members
// that Offliner calls (objects and their hierarchy, components, transforms with real math, renderers,
// materials, particle systems) and the frame runner through which the start and the tests play the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        // Every live object, in creation order: what Resources and the frame runner look through.
        internal static readonly List<Object> s_live = new List<Object>();
        internal bool m_destroyed;
        private string m_name;

        public Object()
        {
            s_live.Add(this);
        }

        public virtual string name { get => m_name; set => m_name = value; }

        private static bool Alive(Object o) => (object)o != null && !o.m_destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destroy acts at once, as DestroyImmediate does; in Unity it takes effect at the end of
        /// the current frame.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj))
            {
                return;
            }
            obj.OnDestroying();
            obj.m_destroyed = true;
            s_live.Remove(obj);
        }

        internal virtual void OnDestroying()
        {
        }

        // Copies the whole hierarchy with its components; references inside the copy point into the copy.
        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            var clone = Copy(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                Remap(component, map);
            }
            clone.transform.SetParent(parent, false);
            if (worldPositionStays)
            {
                clone.transform.position = original.transform.position;
                clone.transform.rotation = original.transform.rotation;
            }
            return clone;
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            copy.m_active = source.m_active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.m_components.Skip(1))
            {
                // MemberwiseClone copies every field, non-serialized ones too, and any list or
                // non-Object array stays shared with the original. Unity copies only serialized
                // fields, each with its own collections.
                var c = (Component)component.MemberwiseClone();
                c.m_gameObject = copy;
                if (c is MonoBehaviour behaviour)
                {
                    behaviour.m_awoken = false;
                }
                copy.m_components.Add(c);
                s_live.Add(c);
                map[component] = c;
            }
            foreach (var child in source.transform.m_children)
            {
                var childCopy = Copy(child.gameObject, map).transform;
                childCopy.m_parent = copy.transform;
                copy.transform.m_children.Add(childCopy);
            }
            return copy;
        }

        private static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(component);
                    // Only fields holding one Object or an Object array are redirected into the
                    // copy. A list of objects keeps pointing at the original, though Unity remaps
                    // such serialized references.
                    if (value is Object o && map.TryGetValue(o, out var mapped))
                    {
                        field.SetValue(component, mapped);
                    }
                    else if (value is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy[i] != null && map.TryGetValue(copy[i], out var element))
                            {
                                copy[i] = element;
                            }
                        }
                        field.SetValue(component, copy);
                    }
                }
            }
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.s_live.OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        // A prefab: an asset outside any scene, never awoken nor updated.
        internal bool m_asset;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)m_components[0];
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(!transform.root.gameObject.m_asset);

        public void SetActive(bool value)
        {
            m_active = value;
            Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            Wake(this);
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    var found = t.gameObject.m_components.OfType<T>().FirstOrDefault();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(m_components.OfType<T>());
                foreach (var child in transform.m_children)
                {
                    child.gameObject.Collect(found, includeInactive);
                }
            }
        }

        // Awakes each behaviour of the hierarchy that is active in a scene and not yet awake.
        internal static void Wake(GameObject go)
        {
            if (!go.scene.IsValid())
            {
                return;
            }
            foreach (var behaviour in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (!behaviour.m_awoken && !behaviour.m_destroyed)
                {
                    behaviour.m_awoken = true;
                    // Only Awake is sent. Unity also sends OnEnable after it, Start before the
                    // first Update and OnDisable on deactivation, none of which any code here
                    // does.
                    behaviour.Send("Awake");
                }
            }
        }

        internal override void OnDestroying()
        {
            var t = transform;
            foreach (var child in t.m_children.ToArray())
            {
                DestroyImmediate(child.gameObject);
            }
            t.parent?.m_children.Remove(t);
            foreach (var component in m_components.ToArray().Reverse())
            {
                DestroyImmediate(component);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentInParent<T>(includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

        internal override void OnDestroying()
        {
            if (this is MonoBehaviour behaviour && behaviour.m_awoken)
            {
                behaviour.Send("OnDestroy");
            }
            m_gameObject.m_components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool m_awoken;

        // Calls the message method (Awake, Update, ...) that the behaviour's class or a base declares.
        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!s_messages.TryGetValue(key, out var method))
            {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_messages[key] = method;
            }
            // An exception thrown by the message method reaches the caller and ends the frame;
            // Unity logs it and goes on with the other behaviours.
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }

    // Plays one frame: Update, then LateUpdate, of every active behaviour in [DefaultExecutionOrder] order.
    public static class FrameRunner
    {
        public static void Run(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = Object.s_live.OfType<MonoBehaviour>()
                .OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0)
                .ToArray();
            foreach (var message in new[] { "Update", "LateUpdate" })
            {
                foreach (var behaviour in behaviours)
                {
                    if (behaviour.m_awoken && !behaviour.m_destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    {
                        behaviour.Send(message);
                    }
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();
        /// <summary>
        /// NextDouble is always below 1, whereas Unity's Random.value can also return 1.
        /// </summary>
        public static float value => (float)s_random.NextDouble();
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => m_parent;
        public Transform root => m_parent == null ? this : m_parent.root;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position), scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 position = this.position, scale = lossyScale;
            Quaternion rotation = this.rotation;
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                localScale = parent == null ? scale : Vector3.Scale(scale, parent.lossyScale.Reciprocal());
            }
            GameObject.Wake(gameObject);
        }

        /// <summary>
        /// Only direct children are matched, by whole name; Unity's Find also takes a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string name) => m_children.FirstOrDefault(child => child.name == name);

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.m_parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public struct Vector3 : IFormattable
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        internal Vector3 Reciprocal() => new Vector3(1f / x, 1f / y, 1f / z);

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);

        public string ToString(string format, IFormatProvider provider)
        {
            format = string.IsNullOrEmpty(format) ? "F2" : format;
            provider = provider ?? CultureInfo.InvariantCulture;
            return $"({x.ToString(format, provider)}, {y.ToString(format, provider)}, {z.ToString(format, provider)})";
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * Mathf.Deg2Rad / 2f, length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            var v = axis * ((float)Math.Sin(half) / length);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            var t = 2f * Vector3.Cross(axis, v);
            return v + q.w * t + Vector3.Cross(axis, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; }
        public Vector3 size { get; }
    }

    public struct LayerMask
    {
        private static readonly string[] s_builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only Unity's built-in layer names are known; layers named in a project's settings give
        /// an empty string here.
        /// </summary>
        public static string LayerToName(int layer) => layer >= 0 && layer < s_builtIn.Length ? s_builtIn[layer] : "";
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!s_ids.TryGetValue(name, out var id))
            {
                s_ids[name] = id = s_ids.Count + 1;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private static readonly int s_colorId = Shader.PropertyToID("_Color");
        private readonly Dictionary<int, Color> m_colors = new Dictionary<int, Color>();
        public Shader shader;
        public int renderQueue = 2000;

        public Color color { get => GetColor(s_colorId); set => SetColor(s_colorId, value); }
        /// <summary>
        /// A property is present only once a color has been set under it; in Unity the material's
        /// shader decides.
        /// </summary>
        public bool HasProperty(string name) => m_colors.ContainsKey(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => m_colors.TryGetValue(nameID, out var c) ? c : default;
        public void SetColor(int nameID, Color value) => m_colors[nameID] = value;
    }

    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];

        public bool enabled { get; set; } = true;
        /// <summary>
        /// No culling is done: an enabled, active renderer is visible whenever a main camera
        /// exists. Unity instead asks whether some camera actually renders it.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy && Camera.main != null;
        /// <summary>
        /// Zero size at the transform's position, not the world-space box around the mesh that
        /// Unity gives.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Material sharedMaterial { get => m_materials.FirstOrDefault(); set => m_materials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set => m_materials = (Material[])value.Clone(); }
        /// <summary>
        /// Returns the shared materials themselves, so a change reaches every renderer using them;
        /// Unity's materials gives this renderer its own copies.
        /// </summary>
        public Material[] materials => m_materials;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform rootBone;
        public Transform[] bones = new Transform[0];
        public bool updateWhenOffscreen;
    }

    public enum LightType { Spot, Directional, Point }

    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

    public class Light : Behaviour
    {
        public LightType type;
        public Color color = new Color(1f, 1f, 1f);
        public float range = 10f;
        public float intensity = 1f;
        public LightRenderMode renderMode;
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class Animator : Behaviour
    {
        public AnimatorCullingMode cullingMode;
    }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;

        /// <summary>
        /// The first enabled, active camera in a scene, by creation order; Unity picks an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Resources.FindObjectsOfTypeAll<Camera>()
            .FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.scene.IsValid());
    }

    public class Collider : Component
    {
    }

    public class Rigidbody : Component
    {
    }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public enum ParticleSystemShapeType { Sphere, Hemisphere, Cone, Box, Mesh, SkinnedMeshRenderer }

    // The modules are views on the system, as Unity's module structs are: a change through one reaches it.
    public class ParticleSystem : Component
    {
        internal int m_maxParticles = 1000;
        /// <summary>
        /// The loop flag is only reported: particleCount climbs to the maximum and stays there
        /// either way, whereas a non-looping system in Unity stops emitting.
        /// </summary>
        internal bool m_loop = true;
        internal ParticleSystemSimulationSpace m_simulationSpace;
        internal ParticleSystemScalingMode m_scalingMode = ParticleSystemScalingMode.Local;
        internal float m_startSize = 1f;
        internal float m_startLifetime = 5f;
        internal bool m_shapeEnabled = true;
        internal ParticleSystemShapeType m_shapeType = ParticleSystemShapeType.Cone;
        internal SkinnedMeshRenderer m_shapeRenderer;
        private float m_playTime;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        // Particles are emitted evenly over one lifetime from Play on, up to the maximum.
        public int particleCount => isPlaying ? (int)Math.Min(m_maxParticles, (Time.time - m_playTime) / m_startLifetime * m_maxParticles) : 0;

        public void Play(bool withChildren = true)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                system.isPlaying = true;
                system.m_playTime = Time.time;
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant;
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            /// <summary>
            /// These values are read-only here; in Unity the main module's properties can be set
            /// too.
            /// </summary>
            public int maxParticles => m_system.m_maxParticles;
            public bool loop => m_system.m_loop;
            public ParticleSystemSimulationSpace simulationSpace => m_system.m_simulationSpace;
            public ParticleSystemScalingMode scalingMode => m_system.m_scalingMode;
            public MinMaxCurve startSize => new MinMaxCurve(m_system.m_startSize);
            public MinMaxCurve startLifetime => new MinMaxCurve(m_system.m_startLifetime);
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public bool enabled => m_system.m_shapeEnabled;
            public ParticleSystemShapeType shapeType => m_system.m_shapeType;
            public SkinnedMeshRenderer skinnedMeshRenderer { get => m_system.m_shapeRenderer; set => m_system.m_shapeRenderer = value; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly bool m_valid;

        internal Scene(bool valid)
        {
            m_valid = valid;
        }

        public bool IsValid() => m_valid;
    }
}
