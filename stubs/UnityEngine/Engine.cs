// Stands in for Unity's player loop: the frame, the lifecycle messages, destruction. Engine is the host's handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static string projectRoot;
        public static string ProjectRoot
        {
            get => projectRoot ?? Directory.GetCurrentDirectory();
            set { projectRoot = value; Resources.ClearCache(); }
        }
        public static bool QuitRequested { get; internal set; }
        public static event Action OnReset;

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static int deferDepth;
        static bool inFrame;

        /// <summary>One frame in Unity's order (see CONTRACT.md).</summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            if (inFrame) throw new InvalidOperationException("Engine.Frame called from inside a frame");
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.BeginFrame();
                RunStarts();
                // Fixed steps catch up here with no cap on their number, whereas Unity limits a
                // frame's catch-up through Time.maximumDeltaTime.
                while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-9)
                {
                    Time.fixedTimeD += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    try { Broadcast(Message.FixedUpdate); }
                    finally { Time.inFixedStep = false; }
                }
                Broadcast(Message.Update);
                Coroutine.RunAll();
                Broadcast(Message.LateUpdate);
                Coroutine.RunEndOfFrame();
                // Queued destruction runs here, after the end-of-frame coroutines; in Unity
                // destroyed objects are gone before rendering, and WaitForEndOfFrame resumes only
                // after rendering.
                RunDestroyQueue();
                if (SceneManager.RunPendingLoad()) RunDestroyQueue();
            }
            finally { inFrame = false; }
        }

        /// <summary>Frames until <paramref name="seconds"/> of unscaled time have passed, or the game quits.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            double end = Time.unscaledTimeD + seconds - 1e-6;
            while (!QuitRequested && Time.unscaledTimeD < end) Frame(deltaTime);
        }

        /// <summary>Destroys every object, rewinds the clock and the host-side state, then raises OnReset.</summary>
        public static void Reset()
        {
            for (int guard = 0; guard < 10 && (GameObjects.Count > 0 || scriptableObjects.Count > 0); guard++)
            {
                foreach (GameObject go in GameObjects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
                foreach (ScriptableObject so in scriptableObjects.ToArray()) DestroyNow(so);
            }
            GameObjects.Clear(); behaviours.Clear(); pendingStart.Clear(); scriptableObjects.Clear();
            destroyQueue.Clear(); deferred.Clear(); deferDepth = 0;
            Coroutine.Clear();
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            QuitRequested = false;
            Resources.ClearCache();
            PlayerPrefs.Reload();
            OnReset?.Invoke();
        }

        #region lifecycle
        internal enum Message { Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit }
        static readonly string[] messageNames = Enum.GetNames(typeof(Message));
        static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo FindMessage(Type type, Message message)
        {
            MethodInfo[] methods;
            lock (messageCache)
                if (!messageCache.TryGetValue(type, out methods))
                {
                    methods = new MethodInfo[messageNames.Length];
                    for (int i = 0; i < messageNames.Length; i++)
                        for (Type t = type; t != null && methods[i] == null; t = t.BaseType)
                            methods[i] = t.GetMethod(messageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    messageCache[type] = methods;
                }
            return methods[(int)message];
        }

        /// <summary>Calls a message method by name, as Unity does; exceptions are logged, not thrown.</summary>
        internal static void Send(Object target, Message message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Awake included; in Unity Start may be a coroutine but Awake cannot.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (Exception e) { Debug.LogException(e, target); }
        }

        static void Broadcast(Message message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.m_Started && b.isActiveAndEnabled) Send(b, message);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                MonoBehaviour[] ready = pendingStart.Where(b => b.isActiveAndEnabled).ToArray();
                if (ready.Length == 0) return;
                foreach (MonoBehaviour b in ready)
                {
                    if (b.m_Started || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    pendingStart.Remove(b);
                    Send(b, Message.Start);
                }
            }
        }

        internal static void AddGameObject(GameObject go) => GameObjects.Add(go);

        internal static void AddScriptableObject(ScriptableObject so)
        {
            scriptableObjects.Add(so);
            Send(so, Message.Awake);
            Send(so, Message.OnEnable);
        }

        /// <summary>Awake (once) then OnEnable, when a behaviour's object is active; held back while a scene is composed.</summary>
        internal static void BecomeLive(MonoBehaviour b)
        {
            if (deferDepth > 0) { deferred.Add(b); return; }
            if (b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                behaviours.Add(b);
                pendingStart.Add(b);
                Send(b, Message.Awake);
            }
            if (b.enabled && !b.m_LiveEnabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_LiveEnabled = true;
                Send(b, Message.OnEnable);
            }
        }

        static void GoDormant(MonoBehaviour b)
        {
            if (!b.m_LiveEnabled) return;
            b.m_LiveEnabled = false;
            Send(b, Message.OnDisable);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.enabled) { if (b.m_Awoken) BecomeLive(b); }
            else GoDormant(b);
        }

        /// <summary>Sends the messages due after <paramref name="go"/>'s activeInHierarchy may have changed from <paramref name="was"/>.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToArray()) BecomeLive(b);
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_Active && go.activeInHierarchy) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                GoDormant(b);
                b.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_Active) Deactivate(child.gameObject);
        }

        /// <summary>Holds Awake/OnEnable of behaviours that become live until disposed (scene composition).</summary>
        internal static IDisposable DeferActivation()
        {
            deferDepth++;
            return new Release();
        }

        sealed class Release : IDisposable
        {
            bool done;
            public void Dispose()
            {
                if (done) return;
                done = true;
                if (--deferDepth > 0) return;
                MonoBehaviour[] list = deferred.ToArray();
                deferred.Clear();
                foreach (MonoBehaviour b in list) BecomeLive(b);
            }
        }
        #endregion

        #region destruction
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            destroyQueue.Add((obj, Time.timeD + t));
        }

        static void RunDestroyQueue()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var due = destroyQueue.Where(d => d.due <= Time.timeD + 1e-9).ToList();
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(due.Contains);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var tree = new List<GameObject>();
                    Collect(go, tree);
                    foreach (GameObject g in tree)
                        foreach (MonoBehaviour b in g.m_Components.OfType<MonoBehaviour>().ToArray()) GoDormant(b);
                    foreach (GameObject g in tree)
                        foreach (MonoBehaviour b in g.m_Components.OfType<MonoBehaviour>().ToArray())
                            if (b.m_Awoken && !b.m_Destroyed) Send(b, Message.OnDestroy);
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.m_Components.ToArray()) Forget(c);
                        g.m_Destroyed = true;
                        GameObjects.Remove(g);
                    }
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        GoDormant(mb);
                        if (mb.m_Awoken) Send(mb, Message.OnDestroy);
                    }
                    Forget(c);
                    c.gameObject.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    Send(so, Message.OnDisable);
                    Send(so, Message.OnDestroy);
                    scriptableObjects.Remove(so);
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.transform.m_Children) Collect(c.gameObject, into);
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                behaviours.Remove(b);
                pendingStart.Remove(b);
            }
            c.m_Destroyed = true;
        }
        #endregion

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in GameObjects.ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
            foreach (ScriptableObject so in scriptableObjects.ToArray())
                if (type.IsInstanceOfType(so)) yield return so;
        }

        internal static void SendQuit()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.m_Destroyed) Send(b, Message.OnApplicationQuit);
        }
    }
}
