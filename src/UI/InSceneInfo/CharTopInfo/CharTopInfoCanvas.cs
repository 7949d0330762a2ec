/*
 * Shows pooled info panels above a character, each built from parallel icon and text lists. Each
 * starter registers itself under its root GameObject in a shared static dictionary on Start and
 * removes itself on OnDestroy. CharTopInfoMain.StartInfo looks a starter up by root object and
 * does nothing if none is registered. A starter takes an updater from DiasableInfo if one is
 * there, or else instantiates a new one from the loaded prefab. It then fills in the updater's
 * elements and parents, positions, scales and activates it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI.InSceneInfo.CharTopInfo;

namespace UI.InSceneInfo.CharTopInfo
{
    public class CharTopInfoCanvasStarter : MonoBehaviour
    {
        /// <summary>
        /// Pool of updaters for reuse; StartInfo takes and removes the first entry.
        /// </summary>
        public List<CharTopInfoUpdater> DiasableInfo = new List<CharTopInfoUpdater>();
        /// <summary>
        /// A scratch vector for the random position, static and so shared by every starter.
        /// </summary>
        private static Vector3 RandomOffset = Vector3.zero;
        private static Vector3 MirrorScale = new Vector3(-1,1,1);

        private void Start()
        {
            CharTopInfoMain.ObjectsList.Add(transform.root.gameObject, this);
        }

        private void OnDestroy()
        {
            CharTopInfoMain.ObjectsList.Remove(transform.root.gameObject);
        }

        /// <summary>
        /// icon and text are read at the same index, so text needs at least as many entries as
        /// icon; a null icon entry gives an element with no sprite.
        /// </summary>
        public void StartInfo(List<string> icon, List<string> text, bool RandomPos = false, bool Mirror = false)
        {
            
            GameObject cachedObject = ResourcesLoader.Loader.Load("CharTopInfo", typeof(GameObject)) as GameObject;
            CharTopInfoUpdater updater = null;
            if (DiasableInfo.Count > 0)
            {
                updater = DiasableInfo[0];
                DiasableInfo.RemoveAt(0);
            }
            else
            {
                updater = Instantiate(cachedObject, cachedObject.transform.position, cachedObject.transform.rotation).GetComponent<CharTopInfoUpdater>();
            }
            // Clears any elements left over from an earlier use of a reused updater.
            updater.InfoElements.Clear();

            for(int i = 0; i < icon.Count; i++)
            {
                CharTopInfoUpdater.Elements element = new CharTopInfoUpdater.Elements();
                if(icon[i] == null)
                    element.Icon = null;
                else
                {
                    element.Icon = ResourcesLoader.Loader.Load(icon[i], typeof(Sprite)) as Sprite;
                }
                    
                
                element.Text = text[i];
                
                updater.InfoElements.Add(element);
            }
            updater.LoadContent();
            updater.CanvasStarter = this;

            updater.transform.parent = transform;
            updater.transform.localPosition = Vector3.zero;

            if (RandomPos)
            {
                RandomOffset = updater.transform.localPosition;
                // The integer Random.Range excludes its maximum, so x falls in -100..99 and y in
                // -50..49 local units.
                RandomOffset.x = Random.Range(-100,100);
                RandomOffset.y = Random.Range(-50,50);

                updater.transform.localPosition = RandomOffset;
            }

            updater.transform.localRotation = Quaternion.identity;
            if (Mirror)
            {
                updater.transform.localScale = MirrorScale;
            } else
            {
                updater.transform.localScale = Vector3.one;
            }
            updater.gameObject.SetActive(true);
        }
    }

    public class CharTopInfoMain
    {
        public static Dictionary<GameObject, CharTopInfoCanvasStarter> ObjectsList = new Dictionary<GameObject, CharTopInfoCanvasStarter>();

        public static void StartInfo(GameObject go, List<string> icon, List<string> text, bool RandomPos = false, bool Mirror = false)
        {
            if (!ObjectsList.ContainsKey(go))
            {
                return;
            }
            ObjectsList[go].StartInfo(icon, text, RandomPos, Mirror);
        }

    }

}
