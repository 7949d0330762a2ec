// Stand-in for UnityEngine.Animator (Unity engine): the animation parameters set on it, kept as state; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        /// <summary>
        /// What was last set under that name; false when never set.
        /// </summary>
        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }
    }
}
