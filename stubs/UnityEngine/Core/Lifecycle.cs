// Stand-in for Unity's script lifecycle (Unity engine): finds Awake, OnEnable, Start, Update, ... by name and calls them in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// The most derived instance method of that name and parameter types, public or private,
        /// declared below MonoBehaviour.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, Type[] parameterTypes)
        {
            (Type, string, int) key = (type, name, parameterTypes.Length);
            MethodInfo found;
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out found))
                {
                    return found;
                }
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameterTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            lock (methodCache)
            {
                methodCache[key] = found;
            }
            return found;
        }

        /// <summary>
        /// Calls the method; an exception it throws is printed and the game goes on.
        /// </summary>
        internal static object Call(MonoBehaviour behaviour, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogCaught(e.InnerException ?? e);
                return null;
            }
        }

        internal static object Send(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), name, Type.EmptyTypes);
            return method == null ? null : Call(behaviour, method, null);
        }

        internal static void Send(MonoBehaviour behaviour, string name, bool arg)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), name, new[] { typeof(bool) });
            if (method != null)
            {
                Call(behaviour, method, new object[] { arg });
            }
        }

        /// <summary>
        /// A MonoBehaviour was added to a GameObject: nothing for a prefab asset; held back during a
        /// scene build or Instantiate; otherwise woken at once when its object is active.
        /// </summary>
        internal static void Added(MonoBehaviour behaviour)
        {
            if (behaviour.gameObject.isAsset)
            {
                return;
            }
            EngineHost.behaviours.Add(behaviour);
            if (EngineHost.Deferring)
            {
                behaviour.lifeDeferred = true;
                return;
            }
            Activate(behaviour);
        }

        /// <summary>
        /// Its object is (now) active: Awake the first time, then OnEnable when enabled, and Start
        /// is queued for the next frame.
        /// </summary>
        internal static void Activate(MonoBehaviour behaviour)
        {
            if (behaviour.engineDestroyed || behaviour.lifeDeferred || behaviour.gameObject.isAsset || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.lifeAwoken)
            {
                behaviour.lifeAwoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.lifeOn && !behaviour.engineDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                TurnOn(behaviour);
            }
        }

        private static void TurnOn(MonoBehaviour behaviour)
        {
            behaviour.lifeOn = true;
            Send(behaviour, "OnEnable");
            if (!behaviour.lifeStarted && !behaviour.lifeStartPending)
            {
                behaviour.lifeStartPending = true;
                EngineHost.pendingStarts.Add(behaviour);
            }
        }

        private static void TurnOff(MonoBehaviour behaviour)
        {
            if (behaviour.lifeOn)
            {
                behaviour.lifeOn = false;
                Send(behaviour, "OnDisable");
            }
        }

        /// <summary>
        /// Its object went inactive: OnDisable, and its coroutines stop.
        /// </summary>
        internal static void Deactivate(MonoBehaviour behaviour)
        {
            if (behaviour.lifeDeferred || behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            TurnOff(behaviour);
            Coroutines.StopAll(behaviour);
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (behaviour.engineDestroyed || behaviour.lifeDeferred || behaviour.gameObject.isAsset || !behaviour.lifeAwoken)
            {
                return;
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.lifeOn)
            {
                TurnOn(behaviour);
            }
            else if (!behaviour.enabled)
            {
                TurnOff(behaviour);
            }
        }

        /// <summary>
        /// activeInHierarchy of go (and so of its children that are active themselves) changed.
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset)
            {
                return;
            }
            List<MonoBehaviour> affected = new List<MonoBehaviour>();
            CollectAffected(go, affected, true);
            foreach (MonoBehaviour behaviour in affected)
            {
                if (nowActive)
                {
                    Activate(behaviour);
                }
                else
                {
                    Deactivate(behaviour);
                }
            }
        }

        private static void CollectAffected(GameObject go, List<MonoBehaviour> affected, bool top)
        {
            if (!top && !go.activeSelfValue)
            {
                return;
            }
            foreach (Component component in go.components)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    affected.Add(behaviour);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                CollectAffected(child.gameObject, affected, false);
            }
        }

        /// <summary>
        /// Pending Starts, in the order queued; a Start that returns IEnumerator runs as a coroutine.
        /// </summary>
        internal static void RunPendingStarts()
        {
            for (int round = 0; round < 100 && EngineHost.pendingStarts.Count > 0; round++)
            {
                MonoBehaviour[] batch = EngineHost.pendingStarts.ToArray();
                EngineHost.pendingStarts.Clear();
                foreach (MonoBehaviour behaviour in batch)
                {
                    behaviour.lifeStartPending = false;
                    if (behaviour.engineDestroyed || behaviour.lifeStarted || !behaviour.lifeOn)
                    {
                        continue;
                    }
                    behaviour.lifeStarted = true;
                    IEnumerator routine = Send(behaviour, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
        }

        /// <summary>
        /// Update or LateUpdate on every started, active and enabled MonoBehaviour.
        /// </summary>
        internal static void RunPhase(string name)
        {
            foreach (MonoBehaviour behaviour in EngineHost.behaviours.ToArray())
            {
                if (behaviour.lifeStarted && !behaviour.engineDestroyed && behaviour.lifeOn && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, name);
                }
            }
        }

        /// <summary>
        /// Before it goes: OnDisable when on, then OnDestroy when it was ever woken.
        /// </summary>
        internal static void Destroying(MonoBehaviour behaviour)
        {
            TurnOff(behaviour);
            if (behaviour.lifeAwoken)
            {
                behaviour.lifeAwoken = false;
                Send(behaviour, "OnDestroy");
            }
            Coroutines.StopAll(behaviour);
            Invokes.Cancel(behaviour, null);
        }
    }
}
