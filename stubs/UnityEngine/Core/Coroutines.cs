// Stand-in for Unity's coroutine scheduler (Unity engine): steps each coroutine to its next yield and resumes it when what it waits for is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            // A null routine is logged here and gives null. Unity's MonoBehaviour.StartCoroutine
            // throws a NullReferenceException instead.
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if (owner.engineDestroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Runs the coroutine to its next yield. A yielded IEnumerator runs nested at once; the
        /// outer one goes on when it ends.
        /// </summary>
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogCaught(e);
                    Finish(coroutine);
                    return;
                }
                if (coroutine.done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = current;
                coroutine.yieldFrame = Time.frameCount;
                coroutine.yieldTime = Time.time;
                coroutine.endOfFrameTarget = EngineHost.InFrame && !EngineHost.InEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.done = true;
            coroutine.stack.Clear();
        }

        private static bool Ready(Coroutine coroutine, bool endOfFrame)
        {
            object wait = coroutine.waitingFor;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame && Time.frameCount >= coroutine.endOfFrameTarget;
            }
            if (endOfFrame)
            {
                return false;
            }
            Coroutine other = wait as Coroutine;
            if (other != null)
            {
                return other.done;
            }
            if (Time.frameCount <= coroutine.yieldFrame)
            {
                return false;
            }
            WaitForSeconds seconds = wait as WaitForSeconds;
            if (seconds != null)
            {
                return Time.time - coroutine.yieldTime >= seconds.seconds - 1e-5f;
            }
            return true;
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over: after Update (null, WaitForSeconds, another
        /// coroutine) or at the end of the frame (WaitForEndOfFrame).
        /// </summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.done)
                {
                    continue;
                }
                if (coroutine.owner.engineDestroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    Finish(coroutine);
                    continue;
                }
                if (Ready(coroutine, endOfFrame))
                {
                    Step(coroutine);
                }
            }
            running.RemoveAll(c => c.done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    Finish(c);
                }
            }
        }

        internal static void Clear()
        {
            running.Clear();
        }
    }
}
