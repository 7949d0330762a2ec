// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine; yielding it waits until it ends.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;

        internal readonly IEnumerator routine;

        /// <summary>
        /// The routine and the nested IEnumerators it yielded, innermost on top.
        /// </summary>
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        internal object waitingFor;

        internal int yieldFrame;

        internal float yieldTime;

        internal int endOfFrameTarget;

        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }
}
