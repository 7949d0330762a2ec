// Stand-in for UnityEngine.MonoBehaviour (Unity engine): base of script components; lifecycle messages are found by name (see Lifecycle).
using System.Collections;
using System.Reflection;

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

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Lifecycle.FindMethod(GetType(), methodName, System.Type.EmptyTypes);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(this, routine, null);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutines.Stop(this, null, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }

        /// <summary>
        /// Calls the named method (public or private, no arguments) after time seconds of Time.time.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            Invokes.Add(this, methodName, time, -1f);
        }

        /// <summary>
        /// Calls the named method after time seconds, then every repeatRate seconds (every frame
        /// when repeatRate is 0 or less), until CancelInvoke or destruction.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invokes.Add(this, methodName, time, repeatRate <= 0f ? 0f : repeatRate);
        }

        public void CancelInvoke()
        {
            Invokes.Cancel(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Invokes.Cancel(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
