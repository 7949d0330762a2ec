// Stand-in for UnityEngine.MonoBehaviour (Unity engine): base of script components; lifecycle messages are found by name (see Lifecycle).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Lifecycle bookkeeping (see Lifecycle).
        internal bool lifeAwoken;
        internal bool lifeOn;
        internal bool lifeStarted;
        internal bool lifeStartPending;
        internal bool lifeDeferred;

        /// <summary>
        /// Runs the routine at once up to its first yield; it then goes on in later frames. Refused
        /// (error line, null) while the GameObject is inactive.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        /// <summary>
        /// Calls the named method after time seconds, then every repeatRate seconds (every frame
        /// when repeatRate is 0 or less), until destruction.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invokes.Add(this, methodName, time, repeatRate <= 0f ? 0f : repeatRate);
        }
    }
}
