// Stand-in for the Unity player loop (no Unity counterpart): the host registers scenes and runs frames; the engine's object lists live here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// What a scene build or an Instantiate created, woken together when it ends.
        /// </summary>
        internal sealed class DeferScope
        {
            internal readonly List<GameObject> objects = new List<GameObject>();
            internal readonly List<Component> components = new List<Component>();
        }

        internal static readonly List<GameObject> liveObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Stack<DeferScope> scopes = new Stack<DeferScope>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrameSeconds = -1;
        private static int pendingScene = -1;

        /// <summary>
        /// While above 0, new GameObjects are prefab assets (Resources).
        /// </summary>
        internal static int assetDepth;

        internal static int activeScene;

        internal static bool InFrame { get; private set; }

        internal static bool InEndOfFrame { get; private set; }

        internal static bool Deferring
        {
            get { return scopes.Count > 0; }
        }

        /// <summary>
        /// Folder holding the Resources files (default: the program's folder + "Resources").
        /// </summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Set by Application.Quit; Run then stops.
        /// </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// build creates the scene's objects (new GameObject + AddComponent + Inspector values).
        /// </summary>
        public static void RegisterScene(int buildIndex, Action build)
        {
            scenes[buildIndex] = build;
        }

        /// <summary>
        /// Thread-safe: the action runs on the main thread at the start of the next frame.
        /// </summary>
        public static void Post(Action action)
        {
            posted.Enqueue(action);
        }

        /// <summary>
        /// One frame: posted actions, pending Starts, Update, Invoke timers, coroutines, LateUpdate,
        /// end-of-frame coroutines, due Destroys, a requested scene load. deltaTime below 0: the
        /// real time since the last frame (at most 1/3 s).
        /// </summary>
        public static void Frame(float deltaTime = -1f)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (deltaTime < 0f)
            {
                deltaTime = lastFrameSeconds < 0 ? 1f / 60f : (float)Math.Min(now - lastFrameSeconds, 1.0 / 3.0);
            }
            lastFrameSeconds = now;
            InFrame = true;
            try
            {
                Time.Advance(deltaTime);
                RunPosted();
                Lifecycle.RunPendingStarts();
                Lifecycle.RunPhase("Update");
                Invokes.Run();
                Coroutines.Resume(false);
                Lifecycle.RunPhase("LateUpdate");
                InEndOfFrame = true;
                Coroutines.Resume(true);
                RunDueDestroys();
                if (pendingScene >= 0)
                {
                    int index = pendingScene;
                    pendingScene = -1;
                    LoadNow(index);
                }
            }
            finally
            {
                InEndOfFrame = false;
                InFrame = false;
            }
        }

        /// <summary>
        /// Simulated frames of deltaTime each until seconds have passed (tests).
        /// </summary>
        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / deltaTime - 1e-4));
            for (int i = 0; i < frames; i++)
            {
                Frame(deltaTime);
            }
        }

        /// <summary>
        /// Real-time frames (about 60 a second) until cond is true or timeoutSeconds of real time
        /// have passed; returns cond's last value.
        /// </summary>
        public static bool RunUntil(Func<bool> cond, float timeoutSeconds)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!cond())
            {
                if (waited.Elapsed.TotalSeconds >= timeoutSeconds)
                {
                    return false;
                }
                double frameStart = waited.Elapsed.TotalSeconds;
                Frame();
                SleepRest(waited, frameStart, 1.0 / 60.0);
            }
            return true;
        }

        /// <summary>
        /// The player's loop: frames at Application.targetFrameRate (60 when 0 or less) while
        /// keepRunning is true; after Application.Quit it sends OnApplicationQuit and returns.
        /// </summary>
        public static void Run(Func<bool> keepRunning)
        {
            Stopwatch loop = Stopwatch.StartNew();
            while (keepRunning())
            {
                double frameStart = loop.Elapsed.TotalSeconds;
                Frame();
                if (QuitRequested)
                {
                    ApplicationQuit();
                    return;
                }
                int fps = Application.targetFrameRate <= 0 ? 60 : Application.targetFrameRate;
                SleepRest(loop, frameStart, 1.0 / fps);
            }
        }

        private static void SleepRest(Stopwatch watch, double frameStart, double frameSeconds)
        {
            double rest = frameStart + frameSeconds - watch.Elapsed.TotalSeconds;
            if (rest > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }

        /// <summary>
        /// OnApplicationFocus(focus) to every woken MonoBehaviour on an active object.
        /// </summary>
        public static void ApplicationFocus(bool focus)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.engineDestroyed && behaviour.lifeAwoken && behaviour.gameObject.activeInHierarchy)
                {
                    Lifecycle.Send(behaviour, "OnApplicationFocus", focus);
                }
            }
        }

        /// <summary>
        /// OnApplicationQuit to every woken MonoBehaviour.
        /// </summary>
        public static void ApplicationQuit()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.engineDestroyed && behaviour.lifeAwoken)
                {
                    Lifecycle.Send(behaviour, "OnApplicationQuit");
                }
            }
        }

        /// <summary>
        /// Forgets everything (objects are dropped without OnDisable / OnDestroy): scenes,
        /// coroutines, timers, posted actions, PlayerPrefs' cache, Resources' cache, Time.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in liveObjects)
            {
                go.engineDestroyed = true;
                foreach (Component component in go.components)
                {
                    component.engineDestroyed = true;
                }
            }
            liveObjects.Clear();
            behaviours.Clear();
            pendingStarts.Clear();
            pendingDestroys.Clear();
            scopes.Clear();
            scenes.Clear();
            Action ignored;
            while (posted.TryDequeue(out ignored))
            {
            }
            Coroutines.Clear();
            Invokes.Clear();
            PlayerPrefs.ClearCache();
            Resources.ClearCache();
            Time.Reset();
            lastFrameSeconds = -1;
            pendingScene = -1;
            activeScene = 0;
            assetDepth = 0;
            QuitRequested = false;
            InFrame = false;
            InEndOfFrame = false;
        }

        private static void RunPosted()
        {
            int count = posted.Count;
            for (int i = 0; i < count; i++)
            {
                Action action;
                if (!posted.TryDequeue(out action))
                {
                    break;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogCaught(e);
                }
            }
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.isAsset = true;
                return;
            }
            liveObjects.Add(go);
            if (scopes.Count > 0)
            {
                scopes.Peek().objects.Add(go);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (!component.gameObject.isAsset && scopes.Count > 0)
            {
                scopes.Peek().components.Add(component);
            }
        }

        internal static List<GameObject> LiveObjects()
        {
            return liveObjects.FindAll(go => !go.engineDestroyed);
        }

        internal static DeferScope BeginDefer()
        {
            DeferScope scope = new DeferScope();
            scopes.Push(scope);
            return scope;
        }

        /// <summary>
        /// Ends the scope; unless it is inside another one, its AudioSources set to play on awake
        /// start playing, then its MonoBehaviours are woken (Awake, OnEnable) in the order they
        /// were added, those on active objects only.
        /// </summary>
        internal static void EndDefer(DeferScope scope)
        {
            scopes.Pop();
            if (scopes.Count > 0)
            {
                scopes.Peek().objects.AddRange(scope.objects);
                scopes.Peek().components.AddRange(scope.components);
                return;
            }
            List<MonoBehaviour> woken = new List<MonoBehaviour>();
            foreach (Component component in scope.components)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.lifeDeferred = false;
                    woken.Add(behaviour);
                }
                AudioSource source = component as AudioSource;
                if (source != null && source.playOnAwake && source.enabled && source.gameObject.activeInHierarchy)
                {
                    source.Play();
                }
            }
            foreach (MonoBehaviour behaviour in woken)
            {
                Lifecycle.Activate(behaviour);
            }
        }

        internal static void ScheduleDestroy(Object obj, float due)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, due));
        }

        private static void RunDueDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                List<Object> due = new List<Object>();
                pendingDestroys.RemoveAll(entry =>
                {
                    if (entry.Value <= Time.time + 1e-5f)
                    {
                        due.Add(entry.Key);
                        return true;
                    }
                    return false;
                });
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        /// <summary>
        /// A GameObject goes with all its children (OnDisable, then OnDestroy, for each
        /// MonoBehaviour) and leaves its parent; a component leaves its GameObject.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.engineDestroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject node in tree)
                {
                    foreach (Component c in node.components.ToArray())
                    {
                        MonoBehaviour behaviour = c as MonoBehaviour;
                        if (behaviour != null && !behaviour.engineDestroyed)
                        {
                            Lifecycle.Destroying(behaviour);
                        }
                    }
                }
                Transform parent = go.transform.parentValue;
                if ((object)parent != null)
                {
                    parent.children.Remove(go.transform);
                    go.transform.parentValue = null;
                }
                foreach (GameObject node in tree)
                {
                    node.engineDestroyed = true;
                    foreach (Component c in node.components)
                    {
                        c.engineDestroyed = true;
                    }
                }
                liveObjects.RemoveAll(o => o.engineDestroyed);
                behaviours.RemoveAll(b => b.engineDestroyed);
            }
            else if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the Transform of '" + component.name + "' is not allowed; destroy the GameObject instead.");
                    return;
                }
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    Lifecycle.Destroying(behaviour);
                }
                component.gameObject.components.Remove(component);
                component.engineDestroyed = true;
                behaviours.RemoveAll(b => b.engineDestroyed);
            }
            else
            {
                obj.engineDestroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                CollectTree(child.gameObject, tree);
            }
        }

        // ---- scenes ----

        internal static bool HasScene(int buildIndex)
        {
            return scenes.ContainsKey(buildIndex);
        }

        /// <summary>
        /// Inside a frame: at its end. Outside: now.
        /// </summary>
        internal static void RequestLoad(int buildIndex)
        {
            if (InFrame)
            {
                pendingScene = buildIndex;
            }
            else
            {
                LoadNow(buildIndex);
            }
        }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, then builds the scene: the host's
        /// build, Inspector wiring, then Awake / OnEnable (Start comes with the next frame).
        /// </summary>
        private static void LoadNow(int buildIndex)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.engineDestroyed && (object)go.transform.parentValue == null && !go.keptOnLoad)
                {
                    DestroyNow(go);
                }
            }
            activeScene = buildIndex;
            DeferScope scope = BeginDefer();
            try
            {
                scenes[buildIndex]();
                Wiring.WireScene(scope);
            }
            finally
            {
                EndDefer(scope);
            }
        }
    }
}
