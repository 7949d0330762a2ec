// Stand-in for UnityEngine.Object (Unity engine): base of everything the engine owns; a destroyed object compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;

        private readonly int instanceId;

        internal string objectName = "";

        internal bool engineDestroyed;

        public Object()
        {
            instanceId = nextInstanceId++;
        }

        /// <summary>
        /// A component shares its GameObject's name.
        /// </summary>
        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null && (object)component.gameObject != null)
                {
                    return component.gameObject.objectName;
                }
                return objectName;
            }
            set
            {
                Component component = this as Component;
                if (component != null && (object)component.gameObject != null)
                {
                    component.gameObject.objectName = value;
                    return;
                }
                objectName = value;
            }
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.engineDestroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        /// <summary>
        /// Takes effect at the end of the frame in which Time.time has passed t seconds from now.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineHost.ScheduleDestroy(obj, Time.time + t);
        }

        /// <summary>
        /// Keeps the object's root (and so the object) alive across SceneManager.LoadScene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (component != null)
            {
                go = component.gameObject;
            }
            if (IsNull(go))
            {
                return;
            }
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T), false);
            return found.Length > 0 ? (T)found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T), false);
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }

        /// <summary>
        /// Live GameObjects or components of the type in the scenes (not prefab assets); those on
        /// inactive objects only when includeInactive.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component component in go.components)
                {
                    if (type.IsInstanceOfType(component) && !component.engineDestroyed)
                    {
                        result.Add(component);
                    }
                }
            }
            return result.ToArray();
        }
    }
}
