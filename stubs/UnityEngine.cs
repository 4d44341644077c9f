// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and the messages,
// coroutines, invokes and destruction that the engine drives for the game's scripts. No renderer.
// The host (stubs/Host.cs) builds scenes and steps frames in the engine's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None
    }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            return Engine.Instantiate(original, position, rotation, parent);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.doomed.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            return Engine.LiveComponents<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // A prefab asset, or anything below one, is never in the scene.
        internal bool inScene => !destroyed && (transform.parent == null ? !asset : transform.parent.gameObject.inScene);

        /// <summary>
        /// This stub never sends OnEnable or OnDisable, whether on activation or when a behaviour's
        /// enabled changes. Unity sends both.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value && !Engine.loading)
            {
                Engine.Awaken(this);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            Engine.Deserialize(component);
            if (!Engine.loading)
            {
                Engine.Awaken(this);
            }
            return component;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return new T[0];
            }
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        // Physics callbacks reach the scripts this way: the host sends what a collision would.
        public void SendMessage(string methodName, object value)
        {
            // A message that no component takes is dropped silently here. Unity's SendMessage
            // reports a missing receiver as an error by default.
            foreach (Component component in components.ToList())
            {
                Engine.Send(component, methodName, value);
            }
        }

        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(go => go.name == name);

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Live().FirstOrDefault(go => go.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Routine running = new Engine.Routine { owner = this, body = routine };
            // On an inactive object this still runs the first step here. Unity refuses to start
            // the coroutine and logs an error.
            if (Engine.Advance(running))
            {
                Engine.routines.Add(running);
            }
            return new Coroutine();
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, every = repeatRate });
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        // Setting the parent keeps the world position and rotation, as in the engine.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                SetParent(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        internal void SetParent(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Vector3 position
        {
            // Parent scale is left out of position here, unlike in Unity. A child at local x 1
            // under a parent scaled 2 on x is 1 unit off here and 2 units off in Unity.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 p = parent == null ? Vector3.one : parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    public class Coroutine
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    // What the engine does between the scripts: messages by name, coroutines, invokes, destruction,
    // cloning and scene loading.
    internal static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public float until;
            public int frame;
        }

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, every;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static bool loading, inFrame;
        private static float fixedTime;
        internal static int frameCount, sceneIndex, pendingScene = -1;
        private static readonly Dictionary<(Type, string), System.Reflection.MethodInfo> methods =
            new Dictionary<(Type, string), System.Reflection.MethodInfo>();

        internal static IEnumerable<GameObject> Live() => objects.Where(go => go.inScene && go.activeInHierarchy).ToList();

        internal static IEnumerable<T> LiveComponents<T>() => Live().SelectMany(go => go.components).OfType<T>();

        // Calls a message by name, public or private, declared on the component's type or a base.
        internal static void Send(Component component, string message, object argument = null)
        {
            Type type = component.GetType();
            if (!methods.TryGetValue((type, message), out System.Reflection.MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                }
                methods[(type, message)] = method;
            }
            if (method != null && !component.destroyed)
            {
                try
                {
                    method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { argument });
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        internal static void Awaken(GameObject go)
        {
            if (!go.inScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().Where(b => !b.awakened).ToList())
            {
                behaviour.awakened = true;
                Send(behaviour, "Awake");
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Awaken(child.gameObject);
            }
        }

        private static List<MonoBehaviour> Running() =>
            LiveComponents<MonoBehaviour>().Where(b => b.enabled && b.awakened).ToList();

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Running().Where(b => b.started))
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, message);
                }
            }
        }

        internal static void Frame(float deltaTime)
        {
            inFrame = true;
            frameCount++;
            Time.clock += deltaTime;
            Input.BeginFrame();
            StartPending();
            fixedTime += deltaTime;
            while (fixedTime >= Time.fixedDeltaTime * 0.999f)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = deltaTime;
            StartPending();
            Broadcast("Update");
            foreach (Invocation invocation in invokes.ToList())
            {
                if (!invocation.owner.gameObject.inScene || invocation.owner.destroyed)
                {
                    invokes.Remove(invocation);
                }
                else if (Time.time >= invocation.at)
                {
                    Send(invocation.owner, invocation.method);
                    invocation.at += invocation.every;
                    if (invocation.every <= 0f)
                    {
                        invokes.Remove(invocation);
                    }
                }
            }
            Resume(false);
            Broadcast("LateUpdate");
            Resume(true);
            List<(Object obj, float at)> due = doomed.Where(d => Time.time >= d.at).ToList();
            doomed.RemoveAll(d => Time.time >= d.at);
            foreach ((Object obj, float at) entry in due)
            {
                DestroyNow(entry.obj);
            }
            inFrame = false;
            if (pendingScene >= 0)
            {
                Load(pendingScene);
            }
        }

        private static void StartPending()
        {
            List<MonoBehaviour> pending;
            while ((pending = Running().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in pending)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        // Runs the coroutines whose wait is over: at the frame's end only those waiting for it.
        private static void Resume(bool endOfFrame)
        {
            foreach (Routine routine in routines.ToList())
            {
                if (routine.owner.destroyed || !routine.owner.gameObject.inScene || !routine.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                    continue;
                }
                bool due = routine.wait is WaitForEndOfFrame
                    ? endOfFrame
                    : !endOfFrame && (routine.wait is WaitForSeconds ? Time.time >= routine.until : frameCount > routine.frame);
                if (due && !Advance(routine))
                {
                    routines.Remove(routine);
                }
            }
        }

        internal static bool Advance(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                return false;
            }
            routine.wait = routine.body.Current;
            routine.frame = frameCount;
            if (routine.wait is WaitForSeconds seconds)
            {
                routine.until = Time.time + seconds.seconds;
            }
            return true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.components.ToList())
                {
                    DestroyNow(component);
                }
                go.transform.SetParent(null);
                objects.Remove(go);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour.awakened)
                {
                    Send(behaviour, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        internal static void Load(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            routines.Clear();
            invokes.Clear();
            doomed.Clear();
            sceneIndex = index;
            loading = true;
            try
            {
                scenes[index]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
            {
                Awaken(go);
            }
        }

        private static bool Serialized(System.Reflection.FieldInfo field)
        {
            // UnityEvent fields are skipped here, so a clone does not get the original's events.
            // Unity serializes them and copies their persistent listeners.
            if (field.IsStatic || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            return field.DeclaringType.Assembly == typeof(Object).Assembly || field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        // The fields a scene file or prefab would hold: up to, not including, the engine's own base classes.
        private static IEnumerable<System.Reflection.FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo field in t.GetFields(System.Reflection.BindingFlags.Instance |
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (Serialized(field))
                    {
                        yield return field;
                    }
                }
            }
        }

        // As loading a scene does, serialized fields left null get an empty value of their type.
        internal static void Deserialize(Component component)
        {
            foreach (System.Reflection.FieldInfo field in Fields(component.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) != null || typeof(Object).IsAssignableFrom(type) || type.IsValueType)
                {
                    continue;
                }
                if (type == typeof(string))
                {
                    field.SetValue(component, "");
                }
                else if (type.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (!type.IsAbstract && (type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = Copy(original, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                foreach (System.Reflection.FieldInfo field in Fields(pair.Key.GetType()))
                {
                    field.SetValue(pair.Value, MapValue(field.GetValue(pair.Key), map));
                }
                if (pair.Key is Behaviour behaviour)
                {
                    ((Behaviour)pair.Value).enabled = behaviour.enabled;
                }
            }
            clone.name = original.name + "(Clone)";
            clone.transform.SetParent(parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (!loading)
            {
                Awaken(clone);
            }
            return clone;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, map).transform.SetParent(copy.transform);
            }
            return copy;
        }

        // References inside the cloned hierarchy point at the clones; lists and arrays are copied.
        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(MapValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(MapValue(item, map));
                }
                return copy;
            }
            // Other references, such as instances of [Serializable] classes, are shared between
            // the original and the clone here. Unity gives the clone its own copy.
            return value;
        }
    }
}
