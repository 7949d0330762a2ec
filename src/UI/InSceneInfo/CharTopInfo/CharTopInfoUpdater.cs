using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InSceneInfo.CharTopInfo
{
    /// <summary>
    /// Pop-up over a character (Resources "CharTopInfo"): one row of icon and text per element,
    /// floating up for ShowTime seconds. Then it hides itself and goes back to its starter's pool
    /// (CharTopInfoCanvasStarter.DiasableInfo) for reuse.
    /// </summary>
    public class CharTopInfoUpdater : MonoBehaviour
    {
        [Serializable]
        public class Elements
        {
            public Sprite Icon;
            public string Text;
        }

        [HideInInspector]
        public List<Elements> InfoElements = new List<Elements>();

        [HideInInspector]
        public CharTopInfoCanvasStarter CanvasStarter;

        /// <summary>
        /// Holds the rows.
        /// </summary>
        public Transform Content;

        /// <summary>
        /// Inactive row template inside Content: child 0 holds the icon's Image, child 1 the Text.
        /// </summary>
        public GameObject ElementPrefab;

        const float ShowTime = 1.5f;
        const float RiseSpeed = 40f;

        private float Timer;

        /// <summary>
        /// Builds one row per entry of InfoElements and restarts the show time.
        /// </summary>
        public void LoadContent()
        {
            // The template lives inside Content, so every child but it is destroyed.
            for (int i = 0; i < Content.childCount; i++)
            {
                if (Content.GetChild(i) != ElementPrefab.transform)
                    UnityEngine.Object.Destroy(Content.GetChild(i).gameObject);
            }
            for (int i = 0; i < InfoElements.Count; i++)
            {
                GameObject row = Instantiate(ElementPrefab, ElementPrefab.transform.position, ElementPrefab.transform.rotation);
                row.transform.parent = Content;
                row.transform.localScale = Vector3.one;
                Image icon = row.transform.GetChild(0).GetComponent<Image>();
                icon.sprite = InfoElements[i].Icon;
                icon.enabled = InfoElements[i].Icon != null;
                row.transform.GetChild(1).GetComponent<Text>().text = InfoElements[i].Text;
                row.SetActive(true);
            }
            Timer = ShowTime;
        }

        void Update()
        {
            Vector3 position = transform.localPosition;
            position.y += RiseSpeed * Time.deltaTime;
            transform.localPosition = position;
            Timer -= Time.deltaTime;
            if (Timer <= 0f)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hidden, by its own timer or with the character it floats over: back to the pool.
        /// </summary>
        void OnDisable()
        {
            if (CanvasStarter != null && !CanvasStarter.DiasableInfo.Contains(this))
            {
                CanvasStarter.DiasableInfo.Add(this);
            }
        }
    }
}
