// Stand-in for what the Unity player does around the scripts: scene loading (Awake/OnEnable), the frame loop
// (Start, Update, coroutines, Invoke timers, destroys), key input, pause and quit messages. Hosts and tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static bool loading;

        /// <summary>Every line Debug.Log printed; Echo also writes them to the console.</summary>
        public static readonly List<string> LogLines = new List<string>();
        public static bool Echo;
        public static bool QuitRequested;
        public static int FrameCount;

        public static IEnumerable<GameObject> Objects { get { return objects.ToList(); } }

        /// <summary>Forgets the scene and the clock, as a new process would.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) Mark(go);
            objects.Clear();
            destroyQueue.Clear();
            LogLines.Clear();
            Time.time = 0f;
            FrameCount = 0;
            QuitRequested = false;
            Input.Clear();
            PlayerPrefs.Forget();
        }

        /// <summary>Builds a scene with Awake deferred, then wakes every active object, as a scene load does.</summary>
        public static void Load(Action build)
        {
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (var go in objects.ToList())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) Wake(c);
        }

        public static void Frame(float deltaTime = 1f / 30f)
        {
            // The clock advances by this fixed step each frame, not by real elapsed time as in the
            // Unity player.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            FrameCount++;
            WWW.Settle();
            Input.BeginFrame();
            var live = Behaviours();
            foreach (var mb in live.Where(b => !b.started && Runs(b))) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in live.Where(b => b.started && Runs(b))) Send(mb, "Update");
            foreach (var mb in Behaviours())
            {
                foreach (var inv in mb.invokes.Where(i => i.time <= Time.time).ToList())
                {
                    mb.invokes.Remove(inv);
                    if (mb) Send(mb, inv.method);
                }
                foreach (var c in mb.coroutines.ToList())
                    if (!(c.waitingFor is WaitForEndOfFrame) && c.stepFrame < FrameCount && Time.time >= c.resumeAt) Step(mb, c);
            }
            foreach (var mb in Behaviours())
                foreach (var c in mb.coroutines.Where(c => c.waitingFor is WaitForEndOfFrame).ToList()) Step(mb, c);
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float t = 0; t < seconds; t += deltaTime) Frame(deltaTime);
        }

        /// <summary>
        /// Only OnApplicationQuit is sent; the Unity player also sends OnDisable and OnDestroy as
        /// it shuts the scene down.
        /// </summary>
        public static void Quit() { SendAll("OnApplicationQuit"); }

        static void SendAll(string message, params object[] args)
        {
            foreach (var mb in Behaviours().Where(Runs)) Send(mb, message, args);
        }

        static bool Runs(MonoBehaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>Calls a method by name as Unity's messages do: private ones and base classes' too.</summary>
        public static object Send(Component target, string method, params object[] args)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m == null) continue;
                try { return m.Invoke(target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return null;
        }

        internal static void Wake(Component c)
        {
            if (loading || !(c is MonoBehaviour mb) || !c) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var g in go.Descendants().Where(g => g.activeSelf).ToList())
                foreach (var c in g.components.ToList())
                {
                    if (nowActive) Wake(c);
                    else if (c is MonoBehaviour mb && mb.awoken && !loading)
                    {
                        mb.coroutines.Clear();
                        if (mb.enabled) Send(mb, "OnDisable");
                    }
                }
        }

        internal static void Step(MonoBehaviour mb, Coroutine c)
        {
            if (c.routine == null || !c.routine.MoveNext())
            {
                mb.coroutines.Remove(c);
                return;
            }
            c.waitingFor = c.routine.Current;
            c.stepFrame = FrameCount;
            // Only WaitForSeconds delays by time, and WaitForEndOfFrame is stepped later in the
            // same frame; any other yielded value, such as a nested coroutine or a WWW, resumes
            // next frame here, whereas Unity waits for it to finish.
            c.resumeAt = c.waitingFor is WaitForSeconds w ? Time.time + w.seconds : Time.time;
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                foreach (var g in go.Descendants().ToList())
                    foreach (var mb in g.components.OfType<MonoBehaviour>().Where(m => m.awoken)) Send(mb, "OnDestroy");
                go.transform.SetParent(null);
                Mark(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                // A destroyed component gets OnDisable but no OnDestroy here, unlike Unity, which
                // also calls OnDestroy on a destroyed MonoBehaviour that had awoken.
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void Mark(GameObject go)
        {
            foreach (var g in go.Descendants().ToList())
            {
                objects.Remove(g);
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
        }

        /// <summary>Object.Instantiate: copies a GameObject hierarchy with the public fields of its components;
        /// references to objects inside the copied hierarchy point at their copies.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var root = original is Component oc ? oc.gameObject : original as GameObject;
            if (root == null) throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            var map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            var copy = CopyTree(root, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            loading = wasLoading;
            copy.transform.SetParent(parent);
            if (copy.activeInHierarchy)
                foreach (var g in copy.Descendants().ToList())
                    foreach (var c in g.components.ToList()) Wake(c);
            return map[original];
        }

        static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name);
            to.SetActive(from.activeSelf);
            map[from] = to;
            map[from.transform] = to.transform;
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localRotation = from.transform.localRotation;
            to.transform.localScale = from.transform.localScale;
            foreach (var c in from.components.Where(c => !(c is Transform))) map[c] = to.AddComponent(c.GetType());
            foreach (Transform child in from.transform) CopyTree(child.gameObject, map).transform.SetParent(to.transform);
            return to;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    var value = f.GetValue(from);
                    // Unlike Unity, which keeps material references and copies arrays, a Material
                    // field gets a fresh Material with only name and texture, and an array stays
                    // shared with the original.
                    if (value is Object o && o && map.TryGetValue(o, out var mapped)) value = mapped;
                    else if (value is Material material) value = new Material { name = material.name, mainTexture = material.mainTexture };
                    else if (value is IList list && f.FieldType.IsGenericType)
                    {
                        var newList = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (var item in list) newList.Add(item is Object io && io && map.TryGetValue(io, out var m) ? m : item);
                        value = newList;
                    }
                    f.SetValue(to, value);
                }
        }
    }
}
