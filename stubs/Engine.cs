// Stand-in for the engine's player: StandIn.Engine runs frames, scenes, input and the object
// lifecycle for the start example, the tests and any run. It is not engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by this fixed 0.02 s times timeScale. In Unity, a frame's
        /// length follows the real elapsed time instead.
        /// </summary>
        const double FrameSeconds = 0.02;
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static int frame;
        internal static double time;
        internal static float timeScale = 1f;
        internal static int activeScene = -1;
        static int requestedScene = -1;

        internal static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
        static readonly HashSet<int> pressed = new HashSet<int>(), released = new HashSet<int>();
        internal static Vector3 mouse;

        static string dataPath;

        static Engine()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>The folder Application.dataPath and persistentDataPath give; the current directory by default.</summary>
        public static string DataPath
        {
            get { return dataPath ?? Directory.GetCurrentDirectory(); }
            set { dataPath = value; }
        }

        public static bool QuitRequested { get; internal set; }
        public static List<string> Errors { get; } = new List<string>();

        /// <summary>One frame: time, input edges, Start, FixedUpdate, physics, Update, coroutines, animations,
        /// LateUpdate, OnGUI, end-of-frame coroutines, destruction, a requested scene load.</summary>
        public static void Frame()
        {
            frame++;
            time += FrameSeconds * timeScale;
            down.Clear(); up.Clear();
            down.UnionWith(pressed); up.UnionWith(released);
            held.UnionWith(pressed); held.ExceptWith(released);
            pressed.Clear(); released.Clear();

            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.isActiveAndEnabled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start", null, false);
                }
            // FixedUpdate runs exactly once per frame here. Unity runs it zero or more times per
            // frame to keep its fixed timestep.
            Phase("FixedUpdate");
            PhysicsStep();
            Phase("Update");
            Resume(false);
            foreach (Animation a in Live<Animation>())
                if (a.isActiveAndEnabled) a.Advance(Time.deltaTime);
            Phase("LateUpdate");
            Phase("OnGUI");
            Resume(true);

            foreach (KeyValuePair<Object, double> due in pendingDestroy.ToArray())
                if (time + 1e-6 >= due.Value)
                {
                    pendingDestroy.Remove(due);
                    DestroyNow(due.Key);
                }
            if (requestedScene >= 0)
            {
                int scene = requestedScene;
                requestedScene = -1;
                LoadScene(scene);
            }
        }

        /// <summary>Frames until that many unscaled seconds have passed.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameSeconds - 1e-6);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Reset()
        {
            DestroyAll();
            scenes.Clear();
            activeScene = requestedScene = -1;
            held.Clear(); down.Clear(); up.Clear(); pressed.Clear(); released.Clear();
            mouse = Vector3.zero;
            Cursor.visible = true;
            Screen.lockCursor = false;
            PlayerPrefs.values.Clear();
            Errors.Clear();
            QuitRequested = false;
            frame = 0;
            time = 0;
            timeScale = 1f;
            UnityEngine.Random.seed = 0;
        }

        public static void AddScene(string name, Action build) => scenes.Add(new KeyValuePair<string, Action>(name, build));

        /// <summary>Destroys every object, runs the scene's build and makes it the active scene.</summary>
        public static void LoadScene(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            DestroyAll();
            activeScene = index;
            scenes[index].Value();
        }

        internal static void RequestScene(int index) => requestedScene = index;
        internal static string SceneName => activeScene >= 0 ? scenes[activeScene].Key : string.Empty;

        public static void Press(KeyCode key) => pressed.Add((int)key);
        public static void Release(KeyCode key) => released.Add((int)key);
        public static void MouseTo(float x, float y) => mouse = new Vector3(x, y, 0f);
        public static void MouseButton(int button, bool isDown)
        {
            if (isDown) pressed.Add(-1 - button); else released.Add(-1 - button);
        }

        static IEnumerable<T> Live<T>() where T : Component => components.OfType<T>().ToArray();

        static void Phase(string method)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, method, null, false);
        }

        static void Report(Exception e)
        {
            Console.Error.WriteLine(e);
            Errors.Add(e.ToString());
        }

        // ---- messages ----

        /// <summary>The most derived declaration of the method in the class chain, whatever its access.</summary>
        static MethodInfo FindMethod(Type type, string name, int arguments)
        {
            if (methods.TryGetValue((type, name, arguments), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name != name || count > 1) continue;
                    if (count == arguments) { found = m; break; }
                    if (found == null) found = m;
                }
            methods[(type, name, arguments)] = found;
            return found;
        }

        static object Invoke(MonoBehaviour b, MethodInfo m, object value)
        {
            ParameterInfo[] parameters = m.GetParameters();
            object[] args = null;
            if (parameters.Length == 1)
            {
                Type p = parameters[0].ParameterType;
                args = new[] { value ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        static bool Call(MonoBehaviour b, string name, object value, bool hasValue)
        {
            MethodInfo m = FindMethod(b.GetType(), name, hasValue ? 1 : 0);
            if (m == null) return false;
            // As in the engine, a method that returns IEnumerator runs as a coroutine.
            if (Invoke(b, m, value) is IEnumerator routine) StartCoroutine(b, routine, name);
            return true;
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets.ToArray())
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!b.destroyed) received |= Call(b, name, value, value != null);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = FindMethod(b.GetType(), name, value != null ? 1 : 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Invoke(b, m, value);
                return null;
            }
            return StartCoroutine(b, (IEnumerator)Invoke(b, m, value), name);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name)
        {
            if (!b.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = b, routine = routine, methodName = name };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.running = true;
            try
            {
                if (co.routine.MoveNext())
                {
                    co.waitingFor = co.routine.Current;
                    co.yieldFrame = frame;
                    if (co.waitingFor is WaitForSeconds wait) co.resumeTime = time + wait.seconds;
                }
                else co.done = true;
            }
            catch (Exception e)
            {
                Report(e);
                co.done = true;
            }
            co.running = false;
            if (co.stopped) co.done = true;
            if (co.done) coroutines.Remove(co);
        }

        /// <summary>Stops the owner's coroutines, or those started under that name; one that is running
        /// finishes its step.</summary>
        internal static void StopCoroutines(MonoBehaviour b, string name)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, b) && (name == null || co.methodName == name))
                {
                    co.stopped = true;
                    if (co.running) continue;
                    co.done = true;
                    coroutines.Remove(co);
                }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.running || (co.waitingFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && co.yieldFrame >= frame) continue;
                if (co.waitingFor is WaitForSeconds && time + 1e-6 < co.resumeTime) continue;
                if (co.waitingFor is Coroutine inner && !inner.done) continue;
                Step(co);
            }
        }

        // ---- lifecycle ----

        internal static void Register(GameObject go) => objects.Add(go);

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            components.Add(c);
            return c;
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null, false);
            }
            if (b.isEnabled && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable", null, false);
            }
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Call(b, "OnDisable", null, false);
        }

        /// <summary>Runs Awake/OnEnable or OnDisable down a hierarchy whose active state changed;
        /// deactivation stops its coroutines.</summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive && !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    if (nowActive)
                    {
                        if (go.activeInHierarchy) Enable(b);
                    }
                    else
                    {
                        Disable(b);
                        StopCoroutines(b, null);
                    }
                }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.selfActive) ActiveChanged(child.gameObject, nowActive);
        }

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            List<GameObject> all = new List<GameObject> { root };
            for (int i = 0; i < all.Count; i++)
                foreach (Transform child in all[i].transform.children) all.Add(child.gameObject);
            return all;
        }

        internal static GameObject Find(string name)
        {
            if (!name.Contains('/'))
                return objects.Find(go => go.name == name && go.activeInHierarchy);
            string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in objects.ToArray())
                if (root.transform.parent == null && root.name == path[0] && root.activeSelf)
                {
                    Transform found = path.Length > 1 ? root.transform.Find(path[1]) : root.transform;
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
            return null;
        }

        internal static void ScheduleDestroy(Object obj, float seconds) =>
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, time + seconds));

        static void DestroyAll()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            pendingDestroy.Clear();
            coroutines.Clear();
            touching.Clear();
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                List<GameObject> all = Hierarchy(go);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour b) Ended(b);
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        components.Remove(c);
                    }
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Component component)
            {
                // Destroying a Transform is silently ignored here. Unity refuses it with a logged
                // error that says to destroy the game object instead.
                if (component is Transform) return;
                if (component is MonoBehaviour b)
                {
                    Disable(b);
                    Ended(b);
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                components.Remove(component);
            }
            else obj.destroyed = true;
        }

        static void Ended(MonoBehaviour b)
        {
            StopCoroutines(b, null);
            if (b.awoken) Call(b, "OnDestroy", null, false);
        }

        // ---- serialization: defaults and copies ----

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
            && t.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>What the engine's serializer gives a new scene object: null public fields of a
        /// [Serializable] class get an instance, null public arrays an empty array.</summary>
        internal static void FillDefaults(object target, int depth)
        {
            if (depth > 4) return;
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray && t.GetArrayRank() == 1)
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>Copies the original's whole hierarchy; references inside it point at the copies.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                {
                    // Every declared field not marked NonSerialized is copied, private ones
                    // included. Unity's Instantiate copies only serialized fields (public or
                    // marked SerializeField) and leaves other private fields at their initial
                    // values.
                    for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(Declared))
                            if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(pair.Value, Copy(f.GetValue(c), map));
                    if (c is Behaviour b) ((Behaviour)pair.Value).isEnabled = b.isEnabled;
                }
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (root.activeInHierarchy) ActiveChanged(root, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer, selfActive = source.selfActive };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            go.transform.rotation = source.transform.rotation;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = Attach(go, c.GetType());
            foreach (Transform child in source.transform.children)
            {
                Transform copy = CopyTree(child.gameObject, map).transform;
                copy.parentTransform = go.transform;
                go.transform.children.Add(copy);
            }
            return go;
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                if (array.Rank == 1)
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (value == null || !IsSerializableClass(value.GetType())) return value;
            object instance = Activator.CreateInstance(value.GetType(), true);
            for (Type t = value.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    f.SetValue(instance, Copy(f.GetValue(value), map));
            return instance;
        }

        // ---- physics ----

        /// <summary>Rigidbodies move by their velocity; overlapping colliders where one has a rigidbody
        /// get OnCollisionEnter on the first frame, OnCollisionStay after.</summary>
        static void PhysicsStep()
        {
            // Bodies move only by their velocity, with no gravity, forces or collision response. A
            // pair that stops overlapping just drops out of touching, so OnCollisionExit and the
            // OnTrigger messages are never sent, unlike in Unity's physics.
            foreach (Rigidbody body in Live<Rigidbody>())
                if (body.gameObject.activeInHierarchy) body.transform.position += body.velocity * Time.deltaTime;
            Collider[] colliders = Live<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if (!a.Overlaps(b)) continue;
                    now.Add((a, b));
                    string message = touching.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter";
                    Send(new[] { a.gameObject }, message, new Collision { gameObject = b.gameObject }, SendMessageOptions.DontRequireReceiver);
                    Send(new[] { b.gameObject }, message, new Collision { gameObject = a.gameObject }, SendMessageOptions.DontRequireReceiver);
                }
            touching = now;
        }
    }
}
