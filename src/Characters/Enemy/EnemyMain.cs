/*
 * Keeps static pools of enemy GameObjects keyed by prefab name with "(Clone)" removed. Inactive
 * objects wait for reuse, active ones carry an EnemyInfoClass with their own parameters, and
 * finished ones sit in a plain list. RemoveAllFromeScene deactivates every active and finished
 * object and files it back into the inactive pool. ClearAllEnemyLists destroys them all and
 * empties all three collections. Being static, the pools outlive scene loads until they are
 * cleared.
 */
using Characters.Parameters;
using System.Collections.Generic;
using UnityEngine;

namespace Characters.Enemy
{
    public class EnemyMain
    {
        //квази пулл
        public class EnemyInfoClass
        {
            public int ID;
            public GameObject Object;
            public string Name;
            /// <summary>
            /// Per-instance parameters; EnemyUpdater.OnEnable finds the entry whose Object is its
            /// own GameObject and takes these.
            /// </summary>
            public ParametersClass Parameters = new ParametersClass();
        }

        //Используется для хранения выключенных обьектов
        public static Dictionary<string, List<GameObject>> EnemyObjectsPool = new Dictionary<string, List<GameObject>>();
        //Используется для хранения активных обьектов с информацией об их объекте
        public static Dictionary<string, List<EnemyInfoClass>> EnemyActiveObjectsPool = new Dictionary<string, List<EnemyInfoClass>>();
        //Просто список тех обьектов у которых нет информации потому как они отработали 
        public static List<GameObject> EnemyDeathObjectsPool = new List<GameObject>();

        /// <summary>
        /// Keys are copied first because entries are removed from the dictionary inside the loop.
        /// Each list is walked backwards so RemoveAt doesn't shift items not yet visited. A key is
        /// dropped once its list empties, on the last iteration for that key. Returned objects keep
        /// only their GameObject; their EnemyInfoClass is discarded.
        /// </summary>
        public static void RemoveAllFromeScene()
        {
            //Активные
            List<string> ActiveObjectKeys = new List<string>(EnemyActiveObjectsPool.Keys);
            for (int i = 0; i < ActiveObjectKeys.Count; i++)
            {
                for (int i2 = EnemyActiveObjectsPool[ActiveObjectKeys[i]].Count - 1; i2 >= 0; i2--)
                {
                    if (!EnemyObjectsPool.ContainsKey(ActiveObjectKeys[i]))
                    {
                        EnemyObjectsPool.Add(ActiveObjectKeys[i], new List<GameObject>());
                    }
                    EnemyObjectsPool[ActiveObjectKeys[i]].Add(EnemyActiveObjectsPool[ActiveObjectKeys[i]][i2].Object);
                    EnemyActiveObjectsPool[ActiveObjectKeys[i]][i2].Object.SetActive(false);
                    EnemyActiveObjectsPool[ActiveObjectKeys[i]].RemoveAt(i2);
                    if (EnemyActiveObjectsPool[ActiveObjectKeys[i]].Count == 0)
                    {
                        EnemyActiveObjectsPool.Remove(ActiveObjectKeys[i]);
                    }
                }
            }
            for (int i = EnemyDeathObjectsPool.Count - 1; i >= 0; i--)
            {
                // Finished objects carry no key, so it is rebuilt from the name: "Wolf(Clone)" is
                // filed under "Wolf", the same key EnemyUpdater computes.
                string ObjectName = EnemyDeathObjectsPool[i].name.Replace("(Clone)", string.Empty);
                if (!EnemyObjectsPool.ContainsKey(ObjectName))
                {
                    EnemyObjectsPool.Add(ObjectName, new List<GameObject>());
                }
                EnemyObjectsPool[ObjectName].Add(EnemyDeathObjectsPool[i]);
                EnemyDeathObjectsPool[i].SetActive(false);
                EnemyDeathObjectsPool.RemoveAt(i);
            }
        }

        /// <summary>
        /// The null checks skip objects Unity has already destroyed, for example by a scene unload,
        /// because a destroyed object compares equal to null.
        /// </summary>
        public static void ClearAllEnemyLists()
        {
            foreach (KeyValuePair<string,List<GameObject>>Enemy in EnemyObjectsPool)
            {
                for (int i = 0; i < Enemy.Value.Count; i++)
                {
                    if(Enemy.Value[i] != null)
                    Object.Destroy(Enemy.Value[i]);
                }
            }
            EnemyObjectsPool.Clear();

            foreach (KeyValuePair<string, List<EnemyInfoClass>> Enemy in EnemyActiveObjectsPool)
            {
                for (int i = 0; i < Enemy.Value.Count; i++)
                {
                    if (Enemy.Value[i].Object != null)
                        Object.Destroy(Enemy.Value[i].Object);
                }
            }
            EnemyActiveObjectsPool.Clear();

            foreach (GameObject Enemy in EnemyDeathObjectsPool)
            {
                if (Enemy != null) Object.Destroy(Enemy);
            }
            EnemyDeathObjectsPool.Clear();
        }

    }

}
