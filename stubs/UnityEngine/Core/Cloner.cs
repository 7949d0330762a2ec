// Stand-in for Unity's Instantiate (Unity engine): clones a GameObject tree with new components whose serialized fields are copied, references into the tree pointing at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxNesting = 10;

        /// <summary>
        /// placed: position and rotation are the clone's world ones; otherwise a clone with a parent
        /// keeps the original's local values, and one without keeps its world ones. The clone's
        /// MonoBehaviours get Awake / OnEnable (when active) once everything is copied.
        /// </summary>
        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceObject = sourceComponent.gameObject;
            }
            if (sourceObject == null)
            {
                return CloneAsset(original);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            EngineHost.DeferScope scope = EngineHost.BeginDefer();
            GameObject clone;
            try
            {
                clone = CloneTree(sourceObject, map, pairs);
                clone.objectName = sourceObject.objectName + "(Clone)";
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
                if ((object)parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
                if (placed)
                {
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                }
                else if ((object)parent == null)
                {
                    clone.transform.position = sourceObject.transform.position;
                    clone.transform.rotation = sourceObject.transform.rotation;
                }
                if (sourceObject.isAsset)
                {
                    List<Component> cloned = new List<Component>();
                    foreach (KeyValuePair<Component, Component> pair in pairs)
                    {
                        cloned.Add(pair.Value);
                    }
                    Wiring.WireClone(cloned);
                }
            }
            finally
            {
                EngineHost.EndDefer(scope);
            }
            if (sourceComponent != null)
            {
                Object mapped;
                return map.TryGetValue(sourceComponent, out mapped) ? mapped : null;
            }
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.objectName);
            clone.activeSelfValue = source.activeSelfValue;
            map[source] = clone;
            foreach (Component component in source.components)
            {
                if (component.engineDestroyed)
                {
                    continue;
                }
                Component copy = component is Transform ? clone.transform : clone.AddComponent(component.GetType());
                copy.engineUnassigned = component.engineUnassigned;
                map[component] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.engineDestroyed)
                {
                    continue;
                }
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.parentValue = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)SerializedFields.New(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.objectName = original.objectName + "(Clone)";
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields.Of(source.GetType()))
            {
                if (!SerializedFields.IsSerializableType(field.FieldType, true))
                {
                    continue;
                }
                field.SetValue(target, CloneValue(field.GetValue(source), map, 0));
            }
        }

        /// <summary>
        /// Engine objects: the clone when inside the cloned tree, else the same object. Lists,
        /// arrays and [Serializable] classes: new copies. Values: as they are.
        /// </summary>
        private static object CloneValue(object value, Dictionary<Object, Object> map, int nesting)
        {
            // A null [Serializable] class field stays null in the clone here. Unity's default
            // serialization, without [SerializeReference], gives the clone a new instance of the
            // field's declared type.
            if (value == null)
            {
                return null;
            }
            Object engineObject = value as Object;
            if ((object)engineObject != null)
            {
                Object mapped;
                return map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
            }
            Type actual = value.GetType();
            // Beyond MaxNesting levels of nested lists or classes, the clone shares the original's
            // list or object here. Unity's serializer stops at its depth limit of 10 instead and
            // leaves the deeper data out of the copy.
            if (actual.IsValueType || actual == typeof(string) || nesting > MaxNesting)
            {
                return value;
            }
            Type element = SerializedFields.ElementType(actual);
            if (actual.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CloneValue(source.GetValue(i), map, nesting + 1), i);
                }
                return copy;
            }
            if (element != null)
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(actual);
                foreach (object item in source)
                {
                    copy.Add(CloneValue(item, map, nesting + 1));
                }
                return copy;
            }
            if (SerializedFields.IsSerializableClass(actual))
            {
                // The copy is built as the value's runtime type, so a derived instance in a
                // base-typed field stays derived. Unity's default serialization, without
                // [SerializeReference], rebuilds it as the field's declared type.
                object copy = SerializedFields.New(actual);
                foreach (FieldInfo field in SerializedFields.Of(actual))
                {
                    if (SerializedFields.IsSerializableType(field.FieldType, true))
                    {
                        field.SetValue(copy, CloneValue(field.GetValue(value), map, nesting + 1));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
