// Stand-in for UnityEngine.Component (Unity engine): a part attached to a GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// Reference fields a prefab file leaves unassigned (given as null): no wiring fills them,
        /// in the prefab or in its clones.
        /// </summary>
        internal HashSet<string> engineUnassigned;

        public Transform transform
        {
            get { return (object)gameObject == null ? null : gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }
}
