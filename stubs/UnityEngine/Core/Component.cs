// Stand-in for UnityEngine.Component (Unity engine): a part attached to a GameObject.
using System;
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

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>
        /// Calls the named method (public or private, no arguments) on every MonoBehaviour of this
        /// GameObject; an error line when none has it.
        /// </summary>
        public void SendMessage(string methodName)
        {
            gameObject.SendMessage(methodName);
        }
    }
}
