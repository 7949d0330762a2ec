// Stand-in for UnityEngine.GameObject (Unity engine): a named node of the hierarchy holding components; its transform is always a RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        internal bool activeSelfValue = true;

        /// <summary>
        /// Set on a root by DontDestroyOnLoad.
        /// </summary>
        internal bool keptOnLoad;

        /// <summary>
        /// A prefab loaded by Resources (or a part of one): in no scene, no lifecycle calls.
        /// </summary>
        internal bool isAsset;

        public GameObject(string name)
        {
            objectName = name;
            RectTransform rect = new RectTransform();
            rect.gameObject = this;
            transform = rect;
            components.Add(rect);
            EngineHost.Register(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return (object)parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// When activeInHierarchy changes, the MonoBehaviours below get Awake (first time) and
        /// OnEnable, or OnDisable (their coroutines stop).
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                Lifecycle.ActiveChanged(this, now);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// On an active object outside a scene build, a MonoBehaviour gets Awake and OnEnable here,
        /// and Start before its first Update. A Transform / RectTransform is the one already there.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return transform;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            EngineHost.ComponentAdded(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                Lifecycle.Added(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go.components)
            {
                if (component is T)
                {
                    result.Add((T)(object)component);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }
    }
}
