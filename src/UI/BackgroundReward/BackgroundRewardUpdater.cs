/*
 * Shows a reward panel listing defeated enemies and earned coins. Other code reaches it through
 * the static Instance set in Awake and calls Open, which rebuilds the list and sets Show. Update
 * animates the panel in, and after Close shrinks it and turns off its canvas without destroying
 * it, so it can be opened again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.BackgroundReward
{
    public class BackgroundRewardUpdater : MonoBehaviour
    {
        public static BackgroundRewardUpdater Instance { get; set; }

        public Transform Trans;

        public CanvasGroup Canvas;
        public Text CoinsText;

        /// <summary>
        /// Template row: Open writes each entry's text into it before cloning it, and the clearing
        /// loop skips it.
        /// </summary>
        public Text ElementPrefab;
        public Transform Content;

        private bool Show = false;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            if (Show)
            {
                if (Canvas.alpha == 0.0f) Canvas.alpha = 1.0f;
                if (!Canvas.interactable) Canvas.interactable = true;
                if (!Canvas.blocksRaycasts) Canvas.blocksRaycasts = true;

                if (Trans.localScale != Vector3.one)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10.0f);
            }
            if (!Show)
            {
                if (Trans.localScale != Vector3.zero)
                    Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10.0f);
                else
                {
                    if (Canvas.alpha == 1.0f) Canvas.alpha = 0.0f;
                    if (Canvas.interactable) Canvas.interactable = false;
                    if (Canvas.blocksRaycasts) Canvas.blocksRaycasts = false;
                }
            }
        }


        public void Open(Dictionary<int, int> DefeatEnemies, int Coins)
        {
            // Destroy takes effect after the frame, so childCount and the child indexes stay
            // steady while this loop runs.
            for (int i = 0; i < Content.childCount; i++)
            {
                if (Content.GetChild(i) != ElementPrefab.transform)
                    UnityEngine.Object.Destroy(Content.GetChild(i).gameObject);
            }
            foreach (KeyValuePair<int, int> Pair in DefeatEnemies)
            {
                // Ids missing from EnemyDictionary get no row, so {3: 5} with a known id 3 gives
                // one row, the translated name followed by ": 5".
                if (!AppSettings.SettingsGlobal.Instance.EnemyDictionary.ContainsKey(Pair.Key)) continue;
                ElementPrefab.text = TranslationEngine.Instance.Trans[AppSettings.SettingsGlobal.Instance.EnemyDictionary[Pair.Key].Parameters.Name] + ": " + Pair.Value;
                GameObject row = Instantiate(ElementPrefab.gameObject, ElementPrefab.transform.position, ElementPrefab.transform.rotation);
                row.transform.parent = Content;
                row.transform.localScale = Vector3.one;
                row.SetActive(true);
            }
            CoinsText.text = "+" + Coins.ToString();
            Show = true;
        }
        public void Close()
        {
            Show = false;
        }
    }
}
