// Stand-in for Unity's JSON field rules (Unity engine): tells Newtonsoft.Json to use only the fields Unity serializes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Only fields (never properties): public and not [NonSerialized], or [SerializeField]; not
    /// static or readonly; of a serializable type (primitives, strings, enums, [Serializable]
    /// classes and structs, their one-level arrays and lists). Dictionaries, non-[Serializable]
    /// classes and references to engine objects are skipped. The top-level object may be any
    /// class.
    /// </summary>
    internal sealed class UnityJsonContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            Dictionary<string, JsonProperty> byName = new Dictionary<string, JsonProperty>();
            List<string> order = new List<string>();
            foreach (FieldInfo field in SerializedFields.Of(type))
            {
                if (SerializedFields.IsEngineBaseField(field) || !SerializedFields.IsSerializableType(field.FieldType, false))
                {
                    continue;
                }
                JsonProperty property = CreateProperty(field, memberSerialization);
                property.PropertyName = field.Name;
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                property.ValueProvider = new FieldValues(field);
                if (!byName.ContainsKey(field.Name))
                {
                    order.Add(field.Name);
                }
                byName[field.Name] = property;
            }
            List<JsonProperty> properties = new List<JsonProperty>();
            foreach (string name in order)
            {
                properties.Add(byName[name]);
            }
            return properties;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            // A serializable class is written field by field even when it is also a collection
            // or has a converter of its own.
            if (SerializedFields.IsSerializableClass(objectType) && SerializedFields.ElementType(objectType) == null)
            {
                return CreateObjectContract(objectType);
            }
            return base.CreateContract(objectType);
        }

        /// <summary>
        /// Reads and writes the field; a null read is written the way Unity writes it.
        /// </summary>
        private sealed class FieldValues : IValueProvider
        {
            private readonly FieldInfo field;

            internal FieldValues(FieldInfo field)
            {
                this.field = field;
            }

            public void SetValue(object target, object value)
            {
                field.SetValue(target, value);
            }

            public object GetValue(object target)
            {
                return field.GetValue(target) ?? Blank(field.FieldType);
            }

            private static object Blank(Type type)
            {
                if (type == typeof(string))
                {
                    return "";
                }
                Type element = SerializedFields.ElementType(type);
                if (element != null)
                {
                    return type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type);
                }
                if (SerializedFields.IsSerializableClass(type) && !HoldsItself(type))
                {
                    return SerializedFields.New(type);
                }
                return null;
            }

            private static bool HoldsItself(Type type)
            {
                foreach (FieldInfo f in SerializedFields.Of(type))
                {
                    if (f.FieldType.IsAssignableFrom(type) || (SerializedFields.ElementType(f.FieldType) != null && SerializedFields.ElementType(f.FieldType).IsAssignableFrom(type)))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
