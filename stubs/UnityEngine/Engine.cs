// Stand-in for the Unity engine (UnityEngine): the player loop. It keeps the live objects, copies them the way
// Instantiate does, calls the lifecycle messages by name, runs coroutines and invokes, destroys at the end of the
// frame and loads the scenes that the host registers. The members marked "host" are the host program's calls.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static bool buildingScene;

        class InvokeCall
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
        }

        internal static List<GameObject> Objects { get { return objects; } }
        internal static string ActiveScene { get; private set; }

        /// <summary>host: objects created while this is set are prefabs: outside every scene, no lifecycle.</summary>
        public static bool BuildingPrefabs { get; set; }
        /// <summary>host: set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }
        /// <summary>host: the live objects of the loaded scenes, in creation order.</summary>
        public static GameObject[] LiveObjects { get { return objects.ToArray(); } }

        /// <summary>host: the builder that LoadScene runs for that name.</summary>
        public static void RegisterScene(string name, System.Action build) { scenes[name] = build; }
        /// <summary>host: what Resources.Load returns for that path.</summary>
        public static void RegisterResource(string path, Object obj) { resources[path] = obj; }
        /// <summary>host: the key is down during the next frame.</summary>
        public static void PressKey(KeyCode key) { keysPressed.Add(key); }

        internal static Object LoadResource(string path)
        {
            Object obj;
            return resources.TryGetValue(path, out obj) ? obj : null;
        }

        internal static void Register(GameObject go)
        {
            go.prefab = BuildingPrefabs;
            if (BuildingPrefabs) return;
            go.sceneName = ActiveScene;
            objects.Add(go);
        }

        internal static bool Live(GameObject go) { return !go.prefab && !buildingScene; }

        /// <summary>host: resets the engine to its first state: no objects, scenes, resources or time.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            }
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            scenes.Clear();
            resources.Clear();
            keysDown.Clear();
            keysPressed.Clear();
            Physics.Clear();
            PlayerPrefs.Clear();
            Time.Reset();
            Input.touchCount = 0;
            QuitRequested = false;
            ActiveScene = null;
            BuildingPrefabs = false;
        }

        internal static void LoadScene(string name)
        {
            System.Action build;
            // An unregistered name throws here, before anything is torn down; Unity instead logs
            // an error for a scene missing from the build and keeps the current one.
            if (!scenes.TryGetValue(name, out build)) throw new System.ArgumentException("Scene '" + name + "' is not registered");
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && go.sceneName != DontDestroyScene) DestroyNow(go);
            }
            ActiveScene = name;
            buildingScene = true;
            try
            {
                build();
            }
            finally
            {
                buildingScene = false;
            }
            foreach (var go in objects.ToArray())
            {
                if (go.sceneName == name && go.transform.parent == null) WakeTree(go);
            }
            SceneManager.RaiseLoaded(new Scene(name));
        }

        internal static void ReplaceTransform(GameObject go, Transform rt)
        {
            var old = go.transform;
            rt.gameObject = go;
            go.components[go.components.IndexOf(old)] = rt;
            go.transform = rt;
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rt;
            foreach (var child in old.children)
            {
                child.parentTransform = rt;
                rt.children.Add(child);
            }
            old.destroyed = true;
        }

        // ---- lifecycle ----

        internal static MethodInfo Method(System.Type type, string name)
        {
            var key = type.FullName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Members))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract) { found = m; break; }
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the named message on a component, logging what it throws as the engine does.</summary>
        internal static bool Call(Component c, string name, object arg = null)
        {
            var m = Method(c.GetType(), name);
            if (m == null) return false;
            try
            {
                // A message that returns IEnumerator, such as a coroutine Start, is only invoked
                // here, so its iterator is never stepped and its body does not run; Unity starts
                // such a Start as a coroutine.
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        static void WakeTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && go.activeInHierarchy) Wake((MonoBehaviour)c);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                WakeTree(child.gameObject);
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (!Live(go)) return;
            if (nowActive)
            {
                WakeTree(go);
                return;
            }
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                StopRoutines(mb);
                if (mb.awoken) Call(mb, "OnDisable");
            }
        }

        static MonoBehaviour[] Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
            {
                foreach (var c in go.components)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null) list.Add(mb);
                }
            }
            return list.ToArray();
        }

        static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy; }

        /// <summary>host: sends a message to every active behaviour, as the engine does for the application's events.</summary>
        public static void SendMessageToAll(string method, object arg = null)
        {
            foreach (var mb in Behaviours())
            {
                if (Running(mb)) Call(mb, method, arg);
            }
        }

        /// <summary>host: runs one frame of the given seconds.</summary>
        public static void RunFrame(float seconds)
        {
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();
            Time.Advance(seconds);

            foreach (var mb in Behaviours())
            {
                if (Running(mb) && !mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (var mb in Behaviours())
            {
                if (Running(mb) && mb.started) Call(mb, "Update");
            }
            StepRoutines();
            StepInvokes();
            foreach (var mb in Behaviours())
            {
                if (Running(mb) && mb.started) Call(mb, "LateUpdate");
            }
            // Physics advances once per frame here, after LateUpdate and by the frame's delta,
            // while Unity runs its physics in fixed steps before Update.
            Physics.Step(Time.deltaTime);

            foreach (var d in destroys.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (var co in routines)
            {
                if (ReferenceEquals(co.owner, owner)) co.done = true;
            }
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (System.Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            var y = co.routine.Current;
            co.frame = Time.frameCount;
            co.waitFor = null;
            co.until = 0;
            // Only WaitForSeconds, an IEnumerator or a Coroutine is waited on; any other yielded
            // value, such as WaitForEndOfFrame, WaitForFixedUpdate or an AsyncOperation, resumes
            // on the next frame here, unlike Unity, which waits as that value requires.
            if (y is WaitForSeconds)
            {
                co.until = Time.time + ((WaitForSeconds)y).seconds;
            }
            else if (y is IEnumerator)
            {
                co.waitFor = StartRoutine(co.owner, (IEnumerator)y);
            }
            else if (y is Coroutine)
            {
                co.waitFor = (Coroutine)y;
            }
        }

        static void StepRoutines()
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) continue;
                if (co.waitFor != null ? !co.waitFor.done : co.until > 0 ? Time.time < co.until : co.frame == Time.frameCount) continue;
                Advance(co);
            }
            routines.RemoveAll(co => co.done || co.owner.destroyed);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));
        }

        static void StepInvokes()
        {
            foreach (var call in invokes.ToArray())
            {
                if (call.owner.destroyed)
                {
                    invokes.Remove(call);
                    continue;
                }
                if (!call.owner.gameObject.activeInHierarchy || call.at > Time.time || !invokes.Contains(call)) continue;
                if (call.repeat > 0) call.at += call.repeat * Mathf.Max(1, Mathf.FloorToInt((Time.time - call.at) / call.repeat) + 1);
                else invokes.Remove(call);
                Call(call.owner, call.method);
            }
        }

        // ---- destroying ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = (Component)obj;
                // Destroying a Transform does nothing here; Unity refuses it as well but logs an
                // error.
                if (c is Transform) return;
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (var c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                // Here, and for a single component in DestroyNow, only OnDestroy is sent; Unity
                // first sends OnDisable to each enabled behaviour on an active object it destroys.
                if (mb != null && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            var go = original as GameObject;
            var component = original as Component;
            if (go == null && component == null)
            {
                var copy = (Object)System.Activator.CreateInstance(original.GetType());
                CopyFields(original, copy, o => o);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(go ?? component.gameObject, map);
            root.name = root.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, o => { Object m; return o != null && map.TryGetValue(o, out m) ? m : o; });
            }
            if (Live(root)) WakeTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)System.Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>Copies what the engine serializes: public and [SerializeField] fields, arrays, lists and
        /// [Serializable] classes by value, references to objects through the map.</summary>
        static void CopyFields(object source, object target, System.Func<Object, Object> remap)
        {
            for (var t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Members))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(System.NonSerializedAttribute), false) || typeof(System.Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), remap));
                }
            }
        }

        static object CopyValue(object value, System.Func<Object, Object> remap)
        {
            // A null field stays null in the copy; Unity's serializer has no null for
            // [Serializable] classes and gives such a field a new instance.
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object) return remap((Object)value);
            if (value is UnityEventBase) return ((UnityEventBase)value).Copy(remap);
            var array = value as System.Array;
            if (array != null)
            {
                var copy = System.Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), remap), i);
                return copy;
            }
            var type = value.GetType();
            if (value is IList && type.IsGenericType)
            {
                var list = (IList)System.Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, remap));
                return list;
            }
            if (type.IsDefined(typeof(System.SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
            {
                var copy = System.Activator.CreateInstance(type);
                CopyFields(value, copy, remap);
                return copy;
            }
            // Any other reference, such as a Dictionary or a HashSet, ends up shared by the
            // original and the copy here; Unity does not serialize those, so its clone keeps what
            // its own field initializer made.
            return value;
        }
    }
}
