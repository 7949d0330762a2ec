// Stand-in for UnityEngine.Resources (Unity engine): loads files under EngineHost.ResourcesPath: .prefab layouts, .json / .txt texts, else a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// path is relative to the Resources folder, "/"-separated, without extension. A .prefab
        /// file gives a prefab GameObject (or, when a component type is asked, that component of
        /// its root); a .json / .txt file a TextAsset; anything else a blank placeholder of the
        /// asked type named after the path's last part (a GameObject when the type is Object). The
        /// game's missing art prefabs are animated sprites, so a placeholder GameObject holds an
        /// Animator, which keeps the parameters the game sets on it.
        /// The same path and type give the same object again.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = type.FullName + "|" + path;
            Object found;
            if (cache.TryGetValue(key, out found) && found)
            {
                return found;
            }
            found = LoadUncached(path, type);
            cache[key] = found;
            return found;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string basePath = Path.Combine(EngineHost.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
            string lastPart = path.Substring(path.LastIndexOf('/') + 1);
            bool wantsComponent = typeof(Component).IsAssignableFrom(type);
            if (File.Exists(basePath + ".prefab") && (type.IsAssignableFrom(typeof(GameObject)) || wantsComponent))
            {
                GameObject prefab = PrefabLoader.Load(basePath + ".prefab", lastPart);
                return wantsComponent ? prefab.GetComponent(type) : prefab;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string extension in new[] { ".json", ".txt" })
                {
                    if (File.Exists(basePath + extension))
                    {
                        TextAsset text = new TextAsset(File.ReadAllText(basePath + extension));
                        text.objectName = lastPart;
                        return text;
                    }
                }
            }
            return Placeholder(type, lastPart);
        }

        private static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                EngineHost.assetDepth++;
                try
                {
                    GameObject go = new GameObject(name);
                    if (type == typeof(Object) || type == typeof(GameObject))
                    {
                        go.AddComponent<Animator>();
                        return go;
                    }
                    return type.IsAbstract ? null : go.AddComponent(type);
                }
                finally
                {
                    EngineHost.assetDepth--;
                }
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(type);
            asset.objectName = name;
            return asset;
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }
    }
}
