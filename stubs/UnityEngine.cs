// Stand-in for Unity's engine (UnityEngine): objects, the scene and its messages, math, physics on a flat floor, input and rendering data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Stubs;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static GameObject Instantiate(GameObject original) => Scene.Clone(original, null, true);

        public static GameObject Instantiate(GameObject original, Transform parent) => Scene.Clone(original, parent, true);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Scene.Clone(original, null, false);
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            Scene.Enter(copy);
            return copy;
        }

        /// <summary>
        /// Destruction happens at once here, the same as DestroyImmediate, with OnDisable and
        /// OnDestroy sent during the call. Unity's Destroy waits until after the current Update
        /// loop, so there the object still tests as alive for the rest of that frame.
        /// </summary>
        public static void Destroy(Object obj) => Scene.Destroy(obj);

        public static void DestroyImmediate(Object obj) => Scene.Destroy(obj);

        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This only constructs the instance and sends no Awake or OnEnable. Unity's CreateInstance
        /// calls both on the new ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool isPrefab;
        public bool activeSelf { get; internal set; } = true;
        public int layer { get; set; }
        public Transform transform { get; internal set; }

        public GameObject(string name) : this(name, false, false)
        {
            Scene.roots.Add(this);
        }

        internal GameObject(string name, bool isPrefab, bool rect)
        {
            this.name = name;
            this.isPrefab = isPrefab;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
        }

        internal bool inScene => !transform.root.gameObject.isPrefab;

        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (inScene && wasActive != activeInHierarchy) Scene.Activate(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (inScene && activeInHierarchy) Scene.Wake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeSelf) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) child.gameObject.Collect(found, includeInactive);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field in this stub, so changing it sends no OnEnable or OnDisable.
        /// Unity's enabled property calls them when it is toggled on a component of an active
        /// GameObject.
        /// </summary>
        public bool enabled = true;
        internal bool awake;
        internal bool started;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        public Transform root => parentTransform ? parentTransform.root : this;

        public Vector3 lossyScale => parentTransform ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;

        public Quaternion rotation
        {
            get => parentTransform ? parentTransform.rotation * localRotation : localRotation;
            set => localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value;
        }

        public Vector3 position
        {
            get => parentTransform ? parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition) : localPosition;
            set
            {
                if (!parentTransform)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = parentTransform.lossyScale;
                Vector3 local = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Keeping the world pose restores only position and rotation and leaves localScale
        /// unchanged, whereas Unity also adjusts localScale to keep the world scale. Moving under
        /// or out of an inactive parent sends no OnDisable or OnEnable here, unlike Unity.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform) parentTransform.children.Remove(this);
            else Scene.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent) newParent.children.Add(this);
            else Scene.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// Root objects always report 0 here, and SetSiblingIndex ignores them. Unity gives and
        /// reorders a root's index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentTransform ? parentTransform.children.IndexOf(this) : 0;

        public void SetSiblingIndex(int index)
        {
            if (!parentTransform) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Math.Min(index, parentTransform.children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class Animator : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type argument is ignored, so AddComponent here never adds the required component.
        /// Unity adds it automatically.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    // The scene: what is in it gets its messages; prefabs get none.
    internal static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        internal static void Send(Component component, string message)
        {
            Type type = component.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // Awake and OnEnable, on entering the scene or on first turning active.
        internal static void Wake(Component component)
        {
            if (!(component is Behaviour behaviour)) return;
            if (!behaviour.awake)
            {
                behaviour.awake = true;
                Send(component, "Awake");
            }
            if (behaviour.enabled && !behaviour.destroyed) Send(component, "OnEnable");
        }

        internal static void Enter(GameObject root)
        {
            roots.Add(root);
            if (root.activeInHierarchy) Activate(root, true);
        }

        internal static void Activate(GameObject gameObject, bool active)
        {
            List<Component> affected = new List<Component>();
            Gather(gameObject, affected);
            foreach (Component component in affected)
            {
                if (active) Wake(component);
                else if (component is Behaviour b && b.awake && b.enabled) Send(component, "OnDisable");
            }
        }

        static void Gather(GameObject gameObject, List<Component> into)
        {
            into.AddRange(gameObject.components);
            foreach (Transform child in gameObject.transform.children.ToArray()) if (child.gameObject.activeSelf) Gather(child.gameObject, into);
        }

        internal static IEnumerable<Behaviour> Behaviours()
        {
            List<Component> all = new List<Component>();
            foreach (GameObject root in roots.ToArray())
            {
                if (root && !root.isPrefab && root.activeSelf) Gather(root, all);
            }
            return all.OfType<Behaviour>().Where(b => b && b.enabled).ToArray();
        }

        internal static IEnumerable<T> Components<T>() => roots.Where(r => r && !r.isPrefab).SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();

        internal static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject gameObject)
            {
                bool inScene = gameObject.inScene;
                if (inScene && gameObject.activeInHierarchy) Activate(gameObject, false);
                foreach (Component component in gameObject.GetComponentsInChildren<Component>(true))
                {
                    if (inScene && component is Behaviour b && b.awake) Send(component, "OnDestroy");
                    component.destroyed = true;
                    component.gameObject.destroyed = true;
                }
                if (gameObject.transform.parent) gameObject.transform.parent.children.Remove(gameObject.transform);
                roots.Remove(gameObject);
                if (inScene) Events.Log("destroyed " + gameObject.name);
            }
            else if (obj is Component component)
            {
                if (component.gameObject.inScene && component is Behaviour b && b.awake)
                {
                    if (b.enabled && component.gameObject.activeInHierarchy) Send(component, "OnDisable");
                    Send(component, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // A copy of the hierarchy whose references inside it point at the copy's own parts.
        internal static GameObject Clone(GameObject original, Transform parent, bool enter)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, map);
            foreach (Object part in map.Values.ToArray())
            {
                if (!(part is Component component)) continue;
                foreach (FieldInfo field in Fields(component.GetType()))
                {
                    field.SetValue(component, Remap(field.GetValue(component), map));
                }
                if (component is Behaviour behaviour) behaviour.awake = behaviour.started = false;
            }
            copy.name = original.name + "(Clone)";
            copy.isPrefab = false;
            copy.transform.parentTransform = null;
            if (parent)
            {
                copy.transform.SetParent(parent, false);
                if (enter && copy.inScene && copy.activeInHierarchy) Activate(copy, true);
            }
            else if (enter)
            {
                Enter(copy);
            }
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            // The copy is built by copying fields rather than by serializing. Non-serialized
            // fields keep the original's values, and plain class references are shared with the
            // original. Unity's Instantiate gives non-serialized fields their defaults and makes
            // fresh copies of serializable class fields.
            GameObject copy = (GameObject)original.ShallowCopy();
            map[original] = copy;
            copy.components = new List<Component>();
            foreach (Component component in original.components)
            {
                Component part = (Component)component.ShallowCopy();
                map[component] = part;
                copy.components.Add(part);
            }
            copy.transform = (Transform)map[original.transform];
            foreach (Transform child in original.transform.children) Copy(child.gameObject, map);
            return copy;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (!fields.TryGetValue(type, out FieldInfo[] found))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                fields[type] = found = list.Where(f => !f.FieldType.IsPrimitive && f.FieldType != typeof(string)).ToArray();
            }
            return found;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case Array array:
                    Array arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Remap(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(Remap(item, map));
                    return listCopy;
            }
            Type type = value.GetType();
            if (!type.IsValueType || type.IsPrimitive || type.IsEnum) return value;
            foreach (FieldInfo field in Fields(type)) field.SetValue(value, Remap(field.GetValue(value), map));
            return value;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Both step sizes are fixed at 0.02 seconds. In Unity, deltaTime is the measured length of
        /// the last frame, and fixedDeltaTime can be set.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Space, Tab, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        /// <summary>
        /// Only one key can count as pressed in a frame, because GetKeyDown compares against this
        /// single value. Unity reports every key pressed in the frame.
        /// </summary>
        internal static KeyCode down;
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == down;

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    // The world is the floor y = 0, on the world layer.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            direction = direction.normalized;
            if ((layerMask & (1 << World.FloorLayer)) == 0 || direction.y >= 0f || origin.y < 0f) return false;
            float distance = origin.y / -direction.y;
            if (distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = origin + direction * distance };
            hitInfo.point.y = 0f;
            return true;
        }
    }

    public class AssetBundle : Object
    {
        internal readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();

        public static AssetBundle LoadFromFile(string path) => StockAssets.ReadBundle(path);

        public T LoadAsset<T>(string name) where T : Object =>
            assets.TryGetValue(name, out List<Object> found) ? found.OfType<T>().FirstOrDefault() : null;
    }
}
