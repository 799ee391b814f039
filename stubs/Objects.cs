// Stand-in for the Unity engine (not Unity): its objects, components, messages, coroutines and scenes,
// with only the members that the game's scripts call. Engine, at the end, is the stand-in's own: the
// example registers scenes and runs frames through it, as the Unity player would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>As in Unity, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform from = (original as GameObject ?? ((Component)(Object)original).gameObject).transform;
            return Instantiate(original, from.position, from.rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Instantiate(original, position, rotation, null);

        /// <summary>A running copy of the object and its children, placed before its Awake.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Copy(source, parent);
            copy.transform.SetPositionAndRotation(position, rotation);
            Engine.Awaken(copy);
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            copy.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
            copy.transform.SetParent(parent);
            copy.activeSelf = source.activeSelf;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                copy.components.Add(component.CopyTo(copy));
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is queued; a Component passed here stays in place, whereas Unity
            // removes that component.
            if (obj is GameObject gameObject) Engine.doomed.Add(gameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target is GameObject gameObject) gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
            => Engine.Live().SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        /// <summary>A prefab never runs, is never found, and outlives scene loads.</summary>
        public bool isPrefab { get; }
        internal bool awoken, kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) : this(name, false) { }

        GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            transform = AddComponent<Transform>();
            if (!prefab) Engine.objects.Add(this);
        }

        public static GameObject Prefab(string name) => new GameObject(name, true);

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only Awake is sent, and only to objects not yet awoken; Unity also sends OnEnable on
        /// showing and OnDisable on hiding, which never come here.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.Awaken(this);
        }

        /// <summary>
        /// Nothing is sent: Unity runs the new component's Awake at once on an active object, while
        /// here a component added to an object that is already awoken never gets Awake.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Matches the object's own name only, whereas Unity also takes a path with / to reach a
        /// child.
        /// </summary>
        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A tag that no object has gives an empty array, whereas Unity throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>A shallow copy of the fields, for a new object that has not yet come to life.</summary>
        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is MonoBehaviour behaviour) behaviour.started = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        /// <summary>
        /// A plain world-space field: moving a parent leaves its children where they were, whereas
        /// Unity's position carries them along.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Rotate(Vector3 axis, float angle, Space relativeTo) => Turn(Quaternion.AngleAxis(angle, axis), relativeTo);

        public void Rotate(Vector3 eulers, Space relativeTo) => Turn(Quaternion.Euler(eulers.x, eulers.y, eulers.z), relativeTo);

        void Turn(Quaternion turn, Space relativeTo) => rotation = relativeTo == Space.Self ? rotation * turn : turn * rotation;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>
        /// Always a sixtieth of a second, whereas in Unity it is the time the last frame took.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        /// <summary>
        /// The number of frames run, times a sixtieth; Unity's fixedTime instead steps by
        /// Time.fixedDeltaTime.
        /// </summary>
        public static float fixedTime => Engine.frame * deltaTime;
    }

    /// <summary>
    /// The stand-in's own frame loop: Start, physics, Update, coroutines, then the end of the frame's
    /// destroys and scene load. A message that throws is printed to standard error and the frame goes on.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float resumeAt;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static string activeScene = "", sceneToLoad;
        internal static int frame;
        public static bool quit;

        public static void Reset()
        {
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            scenes.Clear();
            PlayerPrefs.values.Clear();
            Physics.contacts.Clear();
            Random.source = new System.Random(0);
            activeScene = "";
            sceneToLoad = null;
            frame = 0;
            quit = false;
        }

        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>Loads a scene at once, without a frame: the game's first.</summary>
        public static void Open(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
            if (sceneToLoad != null) Load();
        }

        public static void Frame()
        {
            Behaviours().ForEach(StartOnce);
            Physics.Step();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.destroyed || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
                StartOnce(behaviour);
                Send(behaviour, "Update");
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (routines.Contains(routine) && routine.resumeAt <= Time.fixedTime + 1e-4f) Step(routine);
            }
            frame++;
            while (doomed.Count > 0)
            {
                GameObject[] batch = doomed.ToArray();
                doomed.Clear();
                foreach (GameObject gameObject in batch) DestroyNow(gameObject);
            }
            if (sceneToLoad != null) Load();
        }

        static void StartOnce(MonoBehaviour behaviour)
        {
            if (behaviour.started) return;
            behaviour.started = true;
            Send(behaviour, "Start");
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy).ToList();

        static List<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        static void Load()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject gameObject in objects.Where(g => g.transform.parent is null && !g.kept).ToList()) DestroyNow(gameObject);
            activeScene = name;
            scenes[name]();
            foreach (GameObject gameObject in objects.Where(g => g.transform.parent is null).ToList()) Awaken(gameObject);
        }

        /// <summary>Brings an active object and its children to life: Awake, once each.</summary>
        internal static void Awaken(GameObject gameObject)
        {
            if (gameObject.isPrefab || !gameObject.activeInHierarchy) return;
            if (!gameObject.awoken)
            {
                gameObject.awoken = true;
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, "Awake");
            }
            foreach (Transform child in gameObject.transform.children.ToList()) Awaken(child.gameObject);
        }

        static void DestroyNow(GameObject gameObject)
        {
            if (gameObject.destroyed) return;
            foreach (Transform child in gameObject.transform.children.ToList()) DestroyNow(child.gameObject);
            if (gameObject.awoken)
            {
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, "OnDestroy");
            }
            gameObject.transform.SetParent(null);
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            objects.Remove(gameObject);
            routines.RemoveAll(r => ReferenceEquals(r.owner.gameObject, gameObject));
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            try
            {
                if (routine.steps.MoveNext())
                {
                    routine.resumeAt = Time.fixedTime + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime);
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            routines.Remove(routine);
        }

        internal static void Send(GameObject gameObject, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) Send(behaviour, message, argument);
        }

        /// <summary>Calls the message by name, private and inherited methods too, as Unity does.</summary>
        static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                }
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}
