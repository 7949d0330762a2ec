using System.Collections.Generic;
using System.Linq;
using Characters.Enemy;
using UnityEngine;
using UnityEngine.UI;

namespace UI.EnemyInfo
{
    /// <summary>
    /// Panel with the name and health of the enemy being fought. Load shows the active enemy (the
    /// first entry of EnemyMain's active pool) or hides the panel when there is none; the health
    /// follows the fight every frame, and the panel hides once that enemy has left the pool.
    /// </summary>
    public class EnemyInfoUI : MonoBehaviour
    {
        public static EnemyInfoUI Instance { set; get; }

        public GameObject Panel;
        public Text NameText;
        public Text HealthText;
        public Image HealthFill;

        private EnemyMain.EnemyInfoClass Enemy;
        private int MaxHealth = 1;

        void Awake()
        {
            Instance = this;
            Panel.SetActive(false);
        }

        /// <summary>
        /// Once its enemy has left the active pool (killed, fled), the panel hides.
        /// </summary>
        void Update()
        {
            if (Enemy == null)
            {
                return;
            }
            if (EnemyMain.EnemyActiveObjectsPool.Values.Any(list => list.Contains(Enemy)))
            {
                ShowHealth();
                return;
            }
            Enemy = null;
            Panel.SetActive(false);
        }

        /// <summary>
        /// isArena: the enemy is another player, named by its own name and at full health now;
        /// otherwise a settings enemy, named through the translations, whose full health is its
        /// settings entry's.
        /// </summary>
        public void Load(bool isArena)
        {
            Enemy = null;
            foreach (KeyValuePair<string, List<EnemyMain.EnemyInfoClass>> pair in EnemyMain.EnemyActiveObjectsPool)
            {
                if (pair.Value.Count > 0)
                {
                    Enemy = pair.Value[0];
                    break;
                }
            }
            if (Enemy == null)
            {
                Panel.SetActive(false);
                return;
            }

            if (isArena)
            {
                NameText.text = Enemy.Name;
                MaxHealth = Enemy.Parameters.CharParametes.Health;
            }
            else
            {
                string name;
                NameText.text = TranslationEngine.Instance.Trans.TryGetValue(Enemy.Parameters.Name, out name) ? name : Enemy.Parameters.Name;
                MaxHealth = Enemy.Parameters.CharParametes.Health;
                if (AppSettings.SettingsGlobal.Instance.EnemyDictionary.ContainsKey(Enemy.ID))
                {
                    MaxHealth = AppSettings.SettingsGlobal.Instance.EnemyDictionary[Enemy.ID].Parameters.CharParametes.Health;
                }
            }
            if (MaxHealth < 1)
            {
                MaxHealth = 1;
            }
            ShowHealth();
            Panel.SetActive(true);
        }

        void ShowHealth()
        {
            int health = Enemy.Parameters.CharParametes.Health;
            if (health < 0)
            {
                health = 0;
            }
            HealthText.text = health + "/" + MaxHealth;
            HealthFill.fillAmount = (float)health / MaxHealth;
        }
    }
}
