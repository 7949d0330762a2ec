using System.Collections.Generic;
using UnityEngine;

namespace ResourcesLoader
{
    public class Loader
    {
        /// <summary>
        /// перечень используемых ресурсов и связанных с ними объектом
        /// </summary>
        static Dictionary<string, Object> ResourcesList = new Dictionary<string, Object>();

        /// <summary>
        /// Загружаем как UnityEngine.Object
        /// </summary>
        /// <param name="res">полный адрес ресурса, относительно папки Resources с расширением без дополнительных слешей</param>
        /// <param name="type">тип загружаемого ресурса</param>
        public static Object Load(string res, System.Type type )
        {
            // The cache is checked before the type, so a key cached by an untyped load is returned
            // for any later type, and the caller's cast may give null.
            if (ResourcesList.ContainsKey(res)) // проверка наличия избранного если уже загружен
                return ResourcesList[res];

            Object returnObject = null;

            // Only untyped loads are added to the cache; a missing resource is cached as null and
            // Add would throw on a duplicate key, which the check above prevents.
            if (type == null)
            {
                returnObject = Resources.Load(res);
                ResourcesList.Add(res, returnObject); // добавляем ресурс в "Избранные"
                return returnObject;
            }                
            else
            {
                // Sprite and other typed loads go straight to Resources each call and are never
                // cached.
                if(type == typeof(Sprite))
                {
                    Sprite returnSprite = Resources.Load <Sprite>(res);
                    return returnSprite;
                }
                else
                {
                    Object obj = Resources.Load(res, type);
                    return obj;
                }                    
            }
            
        }
    }
}
