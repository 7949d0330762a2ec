// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON with Unity's rules, the work done by Newtonsoft.Json (see UnityJsonContractResolver).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityJsonContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            Formatting = Formatting.None
        };

        /// <summary>
        /// Public fields and [SerializeField] private ones; null strings as "", null lists as [],
        /// null [Serializable] objects as new ones; enums as numbers. Null gives "".
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            return JsonConvert.SerializeObject(obj, obj.GetType(), settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        /// <summary>
        /// A new object of the type (not a MonoBehaviour) with the fields
        /// the JSON names; other fields keep their initial values.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return JsonConvert.DeserializeObject(json, type, settings);
        }
    }
}
