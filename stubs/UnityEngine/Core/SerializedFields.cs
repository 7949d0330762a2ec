// Stand-in for Unity's serialization rules (Unity engine): which fields Instantiate copies, the Inspector shows and JsonUtility writes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Instance fields, base classes' first, that are public and not [NonSerialized], or
        /// [SerializeField]; never static, const or readonly.
        /// </summary>
        internal static FieldInfo[] Of(Type type)
        {
            lock (cache)
            {
                FieldInfo[] found;
                if (cache.TryGetValue(type, out found))
                {
                    return found;
                }
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                List<FieldInfo> fields = new List<FieldInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsSerialized(field))
                        {
                            fields.Add(field);
                        }
                    }
                }
                found = fields.ToArray();
                cache[type] = found;
                return found;
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral)
            {
                return false;
            }
            return (field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false)) || field.IsDefined(typeof(SerializeField), false);
        }

        /// <summary>
        /// Declared by Object, Component, Behaviour or MonoBehaviour (engine state, not a script's).
        /// </summary>
        internal static bool IsEngineBaseField(FieldInfo field)
        {
            Type t = field.DeclaringType;
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        /// <summary>
        /// Whether a field of this type is serialized: primitives, strings, enums, [Serializable]
        /// classes and structs of the game or the engine, one-level arrays and List&lt;T&gt; of
        /// those, and (when allowObjects) references to engine objects. Not dictionaries,
        /// interfaces, abstract or other .NET types.
        /// </summary>
        internal static bool IsSerializableType(Type type, bool allowObjects)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return allowObjects;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializableType(element, allowObjects);
            }
            if (type.IsValueType)
            {
                return IsCustomSerializable(type);
            }
            return IsSerializableClass(type);
        }

        /// <summary>
        /// A [Serializable] plain class (not an engine object) that the game or the engine declares.
        /// </summary>
        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type != typeof(string) && ElementType(type) == null && IsCustomSerializable(type);
        }

        private static bool IsCustomSerializable(Type type)
        {
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            string ns = type.Namespace ?? "";
            return ns != "System" && !ns.StartsWith("System.", StringComparison.Ordinal);
        }

        /// <summary>
        /// The element type of T[] or List&lt;T&gt;, else null.
        /// </summary>
        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>
        /// A new instance, with the constructor when there is a parameterless one.
        /// </summary>
        internal static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
