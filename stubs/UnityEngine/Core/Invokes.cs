// Stand-in for Unity's Invoke timers (Unity engine): methods called by name after a delay, once or repeatedly.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Add queues an entry due at the current time plus the delay; Cancel only marks entries; Run
    /// calls each due entry's parameterless method by name through Lifecycle, moves a repeating one
    /// on by its rate, then drops the marked entries.
    /// </summary>
    internal static class Invokes
    {
        private sealed class Entry
        {
            internal MonoBehaviour owner;
            internal string methodName;
            internal float due;
            internal float repeatRate;
            internal int addedFrame;
            internal bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        /// <summary>
        /// repeatRate below 0: once.
        /// </summary>
        internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            entries.Add(new Entry { owner = owner, methodName = methodName, due = Time.time + time, repeatRate = repeatRate, addedFrame = Time.frameCount });
        }

        internal static void Cancel(MonoBehaviour owner, string methodName)
        {
            foreach (Entry entry in entries)
            {
                if (ReferenceEquals(entry.owner, owner) && (methodName == null || entry.methodName == methodName))
                {
                    entry.cancelled = true;
                }
            }
        }

        /// <summary>
        /// Calls what is due (at most once per entry per frame), not in the frame it was asked in.
        /// </summary>
        internal static void Run()
        {
            foreach (Entry entry in entries.ToArray())
            {
                if (entry.cancelled || entry.owner.engineDestroyed)
                {
                    entry.cancelled = true;
                    continue;
                }
                if (Time.frameCount <= entry.addedFrame || Time.time < entry.due - 1e-5f)
                {
                    continue;
                }
                if (entry.repeatRate < 0f)
                {
                    entry.cancelled = true;
                }
                else
                {
                    entry.due += entry.repeatRate;
                }
                MethodInfo method = Lifecycle.FindMethod(entry.owner.GetType(), entry.methodName, Type.EmptyTypes);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.methodName + " couldn't be called.");
                    entry.cancelled = true;
                    continue;
                }
                Lifecycle.Call(entry.owner, method, null);
            }
            entries.RemoveAll(e => e.cancelled);
        }

        internal static void Clear()
        {
            entries.Clear();
        }
    }
}
