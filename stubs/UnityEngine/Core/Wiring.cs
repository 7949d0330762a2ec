// Stand-in for the Unity editor's Inspector references (Unity engine): fills the null serialized fields that a scene or prefab would have had set in the editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// For each null serialized field: List / array -> empty; string -> ""; [Serializable] class ->
    /// new instance, wired likewise; GameObject -> new child named after the field; an engine
    /// component (Text, Button, Transform, ...) -> new child named after the field holding one;
    /// an asset (Sprite, AudioClip, ...) -> blank placeholder; one of the game's own components ->
    /// the scene's instance, else an inactive child holding a new one. [HideInInspector] fields
    /// get no objects, nor fields a prefab file leaves unassigned. Non-null [Serializable] values
    /// and their lists are wired inside.
    /// </summary>
    internal static class Wiring
    {
        private enum Mode
        {
            Scene,
            Prefab,
            Clone
        }

        private const int MaxNesting = 8;

        private const int MaxGeneratedDepth = 4;

        private sealed class Context
        {
            internal Mode mode;
            internal List<Component> components;
            internal readonly Dictionary<GameObject, int> generatedDepth = new Dictionary<GameObject, int>(ReferenceEqualityComparer.Instance);
            internal readonly HashSet<object> visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
        }

        /// <summary>
        /// After the host's build: every component the build added.
        /// </summary>
        internal static void WireScene(EngineHost.DeferScope scope)
        {
            Run(new Context { mode = Mode.Scene, components = new List<Component>(scope.components) });
        }

        /// <summary>
        /// A loaded prefab: the game's own component types are looked for inside the prefab only;
        /// the rest of those stay null until the prefab is instantiated.
        /// </summary>
        internal static void WirePrefab(GameObject root)
        {
            List<Component> components = new List<Component>();
            Collect(root, components);
            Run(new Context { mode = Mode.Prefab, components = components });
        }

        /// <summary>
        /// A clone of a prefab: its null fields of the game's own component types get the scene's
        /// instance, else an inactive child holding a new one.
        /// </summary>
        internal static void WireClone(List<Component> components)
        {
            Run(new Context { mode = Mode.Clone, components = new List<Component>(components) });
        }

        private static void Collect(GameObject go, List<Component> components)
        {
            components.AddRange(go.components);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, components);
            }
        }

        private static void Run(Context context)
        {
            for (int i = 0; i < context.components.Count; i++)
            {
                Component component = context.components[i];
                if (component is Transform || component.engineDestroyed)
                {
                    continue;
                }
                WireFields(component, component.gameObject, false, context, 0);
            }
        }

        private static void WireFields(object target, GameObject owner, bool hidden, Context context, int nesting)
        {
            foreach (FieldInfo field in SerializedFields.Of(target.GetType()))
            {
                if (SerializedFields.IsEngineBaseField(field) || (target is Component c && c.engineUnassigned != null && c.engineUnassigned.Contains(field.Name)))
                {
                    continue;
                }
                bool fieldHidden = hidden || field.IsDefined(typeof(HideInInspector), false);
                object value = field.GetValue(target);
                object wired = Wire(value, field.FieldType, field.Name, owner, fieldHidden, context, nesting);
                if (!ReferenceEquals(value, wired))
                {
                    field.SetValue(target, wired);
                }
            }
        }

        private static object Wire(object value, Type type, string name, GameObject owner, bool hidden, Context context, int nesting)
        {
            if (nesting > MaxNesting)
            {
                return value;
            }
            if (value != null)
            {
                WireInside(value, owner, hidden, context, nesting);
                return value;
            }
            if (context.mode == Mode.Clone)
            {
                return !hidden && IsOwnComponent(type) ? OwnInstance(type, name, owner, context) : null;
            }
            if (type == typeof(string))
            {
                return "";
            }
            Type element = SerializedFields.ElementType(type);
            if (element != null)
            {
                return type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type);
            }
            if (SerializedFields.IsSerializableClass(type))
            {
                object instance = SerializedFields.New(type);
                context.visited.Add(instance);
                WireFields(instance, owner, hidden, context, nesting + 1);
                return instance;
            }
            if (hidden)
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                return NewChild(owner, name, context);
            }
            if (IsOwnComponent(type))
            {
                return OwnInstance(type, name, owner, context);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                GameObject child = NewChild(owner, name, context);
                return child == null ? null : child.transform;
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour))
            {
                GameObject child = NewChild(owner, name, context);
                if (child == null)
                {
                    return null;
                }
                Component component = child.AddComponent(type);
                context.components.Add(component);
                return component;
            }
            if (IsAsset(type))
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.objectName = name;
                return asset;
            }
            return null;
        }

        /// <summary>
        /// Wires the fields of a [Serializable] value, or of the [Serializable] items of a list.
        /// </summary>
        private static void WireInside(object value, GameObject owner, bool hidden, Context context, int nesting)
        {
            Type type = value.GetType();
            if (SerializedFields.IsSerializableClass(type))
            {
                if (context.visited.Add(value))
                {
                    WireFields(value, owner, hidden, context, nesting + 1);
                }
                return;
            }
            Type element = SerializedFields.ElementType(type);
            if (element != null && !element.IsValueType && element != typeof(string))
            {
                foreach (object item in (IEnumerable)value)
                {
                    if (item != null && SerializedFields.IsSerializableClass(item.GetType()) && context.visited.Add(item))
                    {
                        WireFields(item, owner, hidden, context, nesting + 1);
                    }
                }
            }
        }

        private static bool IsOwnComponent(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly != typeof(Object).Assembly;
        }

        private static bool IsAsset(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)
                && !type.IsAbstract && type.Assembly == typeof(Object).Assembly && type.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>
        /// The instance among the wired components, else (not for a prefab) among all live objects,
        /// else (not for a prefab) a new one on an inactive child.
        /// </summary>
        private static Component OwnInstance(Type type, string name, GameObject owner, Context context)
        {
            foreach (Component component in context.components)
            {
                if (type.IsInstanceOfType(component) && !component.engineDestroyed)
                {
                    return component;
                }
            }
            if (context.mode == Mode.Prefab)
            {
                return null;
            }
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                foreach (Component component in go.components)
                {
                    if (type.IsInstanceOfType(component) && !component.engineDestroyed)
                    {
                        return component;
                    }
                }
            }
            GameObject holder = NewChild(owner, name, context);
            if (holder == null)
            {
                return null;
            }
            holder.activeSelfValue = false;
            Component created = holder.AddComponent(type);
            context.components.Add(created);
            return created;
        }

        /// <summary>
        /// Null when the owner is itself too deep among generated children.
        /// </summary>
        private static GameObject NewChild(GameObject owner, string name, Context context)
        {
            int depth;
            context.generatedDepth.TryGetValue(owner, out depth);
            if (depth >= MaxGeneratedDepth)
            {
                return null;
            }
            GameObject child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            context.generatedDepth[child] = depth + 1;
            return child;
        }
    }
}
