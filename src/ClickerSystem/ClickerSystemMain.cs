/*
 * Turns a player's click into an elemental hit on a random active enemy. ElementsDamageEffects
 * sums the elemental bonuses of the player's tower floors into ElementsDamage, and ClickOnPlane
 * reads that sum, so the bonus reflects the floors as of the last ElementsDamageEffects call.
 * ClickOnPlane spends charge from the selected element, scales the hit by the target's resistance
 * and subtracts the rounded damage. Outside the boss room it also removes a killed enemy from the
 * active pool and grants rewards and achievements. It then fires a pooled particle effect at the
 * target, shows floating damage and reward text, and advances tutorial steps.
 */
using AchievementsSystem.Classes;
using Characters.Actions;
using Characters.Enemy;
using ChatSystem;
using ChatSystem.UI;
using System;
using System.Collections.Generic;
using TowerSystem.Classes;
using UI.InSceneInfo.CharTopInfo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace ClickerSystem
{
    public class ClickerSystemMain
    {
        /// <summary>
        /// Spawn point for click effects; ClickOnPlane reads its position on every hit that reaches
        /// the effect stage, so it must be assigned before the first click.
        /// </summary>
        public static Transform ClickerEffectPointer = null;
        /// <summary>
        /// Flashes an element slot red when a click is refused because that element is exhausted;
        /// it is dereferenced only on that path.
        /// </summary>
        public static UI.ElementsPanel Panel = null;

        /// <summary>
        /// Pool of spawned effect objects keyed by effect resource name, reused across clicks and
        /// pruned of destroyed entries as they are found.
        /// </summary>
        public static Dictionary<string, List<GameObject>> ParticleEffectsList = new Dictionary<string, List<GameObject>>();
        /// <summary>
        /// Decides which charge, damage bonus, resistance, sound and effect a click uses; starts as
        /// Thunder.
        /// </summary>
        public static SelectedElementClass SelectedElement = SelectedElementClass.Thunder;
        /// <summary>
        /// Per-element charge that starts full at 1f; each hit subtracts MagicForHit, and a set
        /// exhausted flag blocks that element until its charge reads exactly 1f again.
        /// </summary>
        [Serializable]
        public class ElementsChargeClass
        {
            public float Thunder = 1f;
            public float Blizzard = 1f;
            public float Fire = 1f;
            public bool ThunderExhausted = false;
            public bool BlizzardExhausted = false;
            public bool FireExhausted = false;
        }
        /// <summary>
        /// Per-element bonus summed from tower floors; all zero until ElementsDamageEffects runs.
        /// </summary>
        [Serializable]
        public class ElementsDamageClass
        {
            public int Thunder = 0;
            public int Blizzard = 0;
            public int Fire = 0;
        }
        public static ElementsChargeClass ElementsCharge = new ElementsChargeClass();
        public static ElementsDamageClass ElementsDamage = new ElementsDamageClass();
        /// <summary>
        /// Set on each damaging hit; nothing in this class clears it.
        /// </summary>
        public static bool DamageFrame = false;
        /// <summary>
        /// Rebuilds ElementsDamage from scratch by zeroing the totals, then looking up every floor
        /// ID in the player's TowerFloors list in TowerFloorsDictionary and adding its three
        /// elemental values. A repeated ID counts once per occurrence, an ID missing from the
        /// dictionary throws, and an empty list leaves all three at 0. Example: floors giving
        /// Thunder 2 and 3 yield ElementsDamage.Thunder 5.
        /// </summary>
        public static void ElementsDamageEffects()
        {
            ElementsDamage.Thunder = 0;
            ElementsDamage.Blizzard = 0;
            ElementsDamage.Fire = 0;
            for (int i = 0; i < Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors.Count; i++)
            {
                TowerFloorsClass towerFloorsClass = AppSettings.SettingsGlobal.Instance.TowerFloorsDictionary[Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.TowerFloors[i]];
                ElementsDamage.Thunder += towerFloorsClass.ElementalEffects.Thunder;
                ElementsDamage.Blizzard += towerFloorsClass.ElementalEffects.Blizzard;
                ElementsDamage.Fire += towerFloorsClass.ElementalEffects.Fire;
            }
        }
        public enum SelectedElementClass 
        {
            Thunder = 0,
            Blizzard = 1,
            Fire = 2,
        }
        /// <summary>
        /// Floating text lines for the player (rewards) and the target (damage), cleared at the
        /// start of each accepted click and displayed near its end.
        /// </summary>
        private static List<string> MessageCharIcon = new List<string>();
        private static List<string> MessageCharText = new List<string>();
        private static List<string> MessageEnemyIcon = new List<string>();
        private static List<string> MessageEnemyText = new List<string>();
        /// <summary>
        /// Handles one click. It returns early with no charge spent when no enemies are active, the
        /// player is dead, the selected element is exhausted, or the chosen target cannot be found
        /// or is already dead.
        /// </summary>
        public static void ClickOnPlane()
        {
            if (EnemyMain.EnemyActiveObjectsPool.Count == 0)
                return;

            if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
                return;

            // An exhausted element stays locked until its charge reads exactly 1f. At that point
            // the flag clears and this click goes ahead; otherwise the panel slot flashes red and
            // the click is dropped. The Blizzard and Fire blocks below follow the same rule.
            if (SelectedElement == SelectedElementClass.Thunder)
            {
                if (ElementsCharge.ThunderExhausted == true)
                {
                    if (ElementsCharge.Thunder == 1f)
                        ElementsCharge.ThunderExhausted = false;
                    else
                    {
                        Panel.RedHightLight("thunder");
                        return;
                    }
                }
            }
            if (SelectedElement == SelectedElementClass.Blizzard)
            {
                if (ElementsCharge.BlizzardExhausted == true)
                {
                    if (ElementsCharge.Blizzard == 1f)
                        ElementsCharge.BlizzardExhausted = false;
                    else
                    {
                        Panel.RedHightLight("blizzard");
                        return;
                    }
                }
            }
            if (SelectedElement == SelectedElementClass.Fire)
                if (ElementsCharge.FireExhausted == true)
                {
                    if (ElementsCharge.Fire == 1f)
                        ElementsCharge.FireExhausted = false;
                    else
                    {
                        Panel.RedHightLight("fire");
                        return;
                    }
                }

            // These lists are static and shared, so leftovers from the previous click must be
            // removed before this one fills them.
            MessageCharIcon.Clear();
            MessageCharText.Clear();
            MessageEnemyIcon.Clear();
            MessageEnemyText.Clear();

            EnemyMain.EnemyInfoClass enemyInfoClass = null;
            // The target is picked in two stages, a random enemy type and then a random member of
            // that type's list, so each type has equal odds regardless of its size. Integer
            // Random.Range excludes its upper bound, which keeps indices in range.
            List<string> keys = new List<string>(EnemyMain.EnemyActiveObjectsPool.Keys);
            string currEnemyType = keys[UnityEngine.Random.Range(0, keys.Count)];
            try
            {
                if (EnemyMain.EnemyActiveObjectsPool[currEnemyType].Count > 1)
                {
                    int currentEnemyIndex = UnityEngine.Random.Range(0, EnemyMain.EnemyActiveObjectsPool[currEnemyType].Count);
                    enemyInfoClass = EnemyMain.EnemyActiveObjectsPool[currEnemyType][currentEnemyIndex];
                }
                else
                    enemyInfoClass = EnemyMain.EnemyActiveObjectsPool[currEnemyType][0];
            }
            catch
            {
                // For example, an empty list for the chosen type makes index 0 throw. The target
                // then stays null and the click ends below before any charge is spent.
                Debug.Log("Problem With Find Enemy Object");
            }
            if (enemyInfoClass == null)
                return;
            if (enemyInfoClass.Parameters.CharParametes.Health <= 0)
                return;
            // Base power is (1 + element bonus) * ElementDamageModify. Example: a Thunder bonus of
            // 3 with a modifier of 10 gives 40.
            float HitPower = 0;
            if (SelectedElement == SelectedElementClass.Thunder)
            {
                // Charge is spent before damage is known. With a charge of 1 and MagicForHit 0.25,
                // the third hit leaves 0.25, which is not below 0.25, so a fourth hit is still
                // allowed; it leaves 0 and sets the exhausted flag.
                ElementsCharge.Thunder = ElementsCharge.Thunder - AppSettings.SettingsGlobal.Instance.MagicForHit;
                if (ElementsCharge.Thunder < AppSettings.SettingsGlobal.Instance.MagicForHit)
                    ElementsCharge.ThunderExhausted = true;
                HitPower += (1 + ElementsDamage.Thunder) * AppSettings.SettingsGlobal.Instance.ElementDamageModify;
            }
            if (SelectedElement == SelectedElementClass.Blizzard)
            {
                ElementsCharge.Blizzard = ElementsCharge.Blizzard - AppSettings.SettingsGlobal.Instance.MagicForHit;
                if (ElementsCharge.Blizzard < AppSettings.SettingsGlobal.Instance.MagicForHit)
                    ElementsCharge.BlizzardExhausted = true;
                HitPower += (1 + ElementsDamage.Blizzard) * AppSettings.SettingsGlobal.Instance.ElementDamageModify;
            }
            if (SelectedElement == SelectedElementClass.Fire)
            {
                ElementsCharge.Fire = ElementsCharge.Fire - AppSettings.SettingsGlobal.Instance.MagicForHit;
                if (ElementsCharge.Fire < AppSettings.SettingsGlobal.Instance.MagicForHit)
                    ElementsCharge.FireExhausted = true;
                HitPower += (1 + ElementsDamage.Fire) * AppSettings.SettingsGlobal.Instance.ElementDamageModify;
            }
            
            float TargetResistance = 0f;
            if (SelectedElement == SelectedElementClass.Thunder)
            {
                Audio.AudioMain.PlaySound("Spell2");
                TargetResistance = enemyInfoClass.Parameters.ElementsResistance.Thunder;
            }
            else if (SelectedElement == SelectedElementClass.Blizzard)
            {
                Audio.AudioMain.PlaySound("Spell1");
                TargetResistance = enemyInfoClass.Parameters.ElementsResistance.Blizzard;
            }
            else if (SelectedElement == SelectedElementClass.Fire)
            {
                Audio.AudioMain.PlaySound("Spell3");
                TargetResistance = enemyInfoClass.Parameters.ElementsResistance.Fire;
            }
            // Resistance works as a percentage: positive values cut power and negative ones raise
            // it, both amounting to HitPower * (1 - R / 100). Example: 40 with R = 25 becomes 30,
            // with R = -25 becomes 50, and R = 0 leaves it unchanged.
            if (TargetResistance > 0)
                HitPower -= (HitPower / 100f) * TargetResistance;
            if (TargetResistance < 0)
                HitPower += (HitPower / 100f) * -TargetResistance;
            enemyInfoClass.Parameters.CharParametes._ClickerHealth = 0f;
            
            if (enemyInfoClass.Parameters.CharParametes._ClickerHealth <= 0)
            {
                DamageFrame = true;
                // Mathf.RoundToInt rounds to the nearest integer and sends .5 to the even
                // neighbour, so 30.5 deals 30 and 31.5 deals 32.
                int TotalDamage = Mathf.RoundToInt(HitPower);
                enemyInfoClass.Parameters.CharParametes.Health -= TotalDamage;
                // Pool removal, rewards and achievements happen only outside the boss room. Inside
                // it, this method only lowers health and shows the damage text and effect.
                if (SceneManager.GetActiveScene().buildIndex != (int)AppSettings.LocationsTypes.Bossroom)
                {
                    if (enemyInfoClass.Parameters.CharParametes.Health <= 0)
                    {
                        bool foundObject = false;
                        // The pool key comes from the object's name minus Unity's (Clone) suffix,
                        // so pool keys must match the instantiated prefab names or this lookup
                        // throws.
                        string enemyType = enemyInfoClass.Object.name.Replace("(Clone)",string.Empty);
                        for (int i=0;i< EnemyMain.EnemyActiveObjectsPool[enemyType].Count;i++)
                        {
                            if (EnemyMain.EnemyActiveObjectsPool[enemyType][i].Object == enemyInfoClass.Object)
                            {
                                // The killed entry is matched by its GameObject and removed. If it
                                // was the last of its type, that enemy's updater is set to Death
                                // and the type key is dropped, so this path leaves no empty list
                                // behind for that type.
                                EnemyMain.EnemyActiveObjectsPool[enemyType].RemoveAt(i);
                                if (EnemyMain.EnemyActiveObjectsPool[enemyType].Count == 0)
                                {
                                    enemyInfoClass.Object.GetComponent<EnemyUpdater>().CurrentCharacterState = EnemyUpdater.CharacterState.Death;
                                    EnemyMain.EnemyActiveObjectsPool.Remove(enemyType);
                                }
                                foundObject = true;
                                break;
                            }
                        }
                        if (foundObject)
                        {
                            // Only an enemy actually found in the pool is moved to the death pool
                            // and plays its death animation.
                            EnemyMain.EnemyDeathObjectsPool.Add(enemyInfoClass.Object);
                            enemyInfoClass.Object.GetComponent<EnemyUpdater>().AnimatorEventsScript.Death();
                            if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health>0)
                            {
                                // When no active list still holds an enemy, the player character
                                // is set running through Run(1).
                                bool EnemyExists = false;
                                foreach (KeyValuePair<string, List<EnemyMain.EnemyInfoClass>> p in EnemyMain.EnemyActiveObjectsPool)
                                {
                                    if (p.Value.Count > 0)
                                    {
                                        EnemyExists = true;
                                        break;
                                    }
                                }
                                if (!EnemyExists)
                                {
                                    PlayerCharacterUpdater playChar = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<PlayerCharacterUpdater>();
                                    playChar.AnimatorEventsScript.Run(1);
                                }
                                // Rewards receive MessageCharIcon and MessageCharText, which are
                                // shown over the player further down when both end up non-empty.
                                TimelapseSystem.Bahaviors.EventBehaviorAddRewards.Add(enemyInfoClass, MessageCharIcon, MessageCharText);
                                AchievementsPrefs.AcivementType AchiveTypes = AchievementsPrefs.AcivementType.MonsterKill;
                                // Two achievement counters each advance by one: MonsterKill keyed
                                // by the enemy's ID, and Kills with 0.
                                AchievementsSystem.AchievementsMain.AddAchiveValue(AchiveTypes, enemyInfoClass.ID, 1);

                                AchiveTypes = AchievementsPrefs.AcivementType.Kills;
                                AchievementsSystem.AchievementsMain.AddAchiveValue(AchiveTypes, 0, 1);

                                TimelapseSystem.Bahaviors.EventBehaviorMain.CurrentCharacterState = TimelapseSystem.Bahaviors.EventBehaviorMain.CharacterState.CompleteWithAutoContinue;
                            }
                        }
                    }
                }
                // Damage text is added on every hit, boss room included, as a heart icon plus the
                // negated total, e.g. -30.
                MessageEnemyIcon.Add("UI/Heart_1");
                MessageEnemyText.Add("-" + TotalDamage);
            }
            GameObject CurrentEffect = null;
            // The effect name follows the element and falls back to LightningStrike.
            string ElementEffectName = "LightningStrike";
            if (SelectedElement == SelectedElementClass.Thunder)
                ElementEffectName = "LightningStrike";
            else if (SelectedElement == SelectedElementClass.Blizzard)
                ElementEffectName = "FrostShot";
            else if (SelectedElement == SelectedElementClass.Fire)
                ElementEffectName = "Firebolt";
            // Looks for an inactive pooled effect of this name and removes destroyed entries as it
            // finds them. The loop has no break, so the last inactive entry in the list is the one
            // used.
            if (ParticleEffectsList.ContainsKey(ElementEffectName))
            {
                for (int i = 0; i < ParticleEffectsList[ElementEffectName].Count; i++)
                {
                    if (ParticleEffectsList[ElementEffectName][i] == null)
                    {
                        ParticleEffectsList[ElementEffectName].RemoveAt(i);
                        continue;
                    }
                    if (ParticleEffectsList[ElementEffectName][i].activeInHierarchy)
                        continue;
                    CurrentEffect = ParticleEffectsList[ElementEffectName][i];
                }
            }
            // With no reusable effect, the prefab is loaded from Particles/ plus the name, spawned
            // at the pointer and added to the pool, creating that pool list on first use.
            if (CurrentEffect == null)
            {
                GameObject EffectObj = ResourcesLoader.Loader.Load("Particles/" + ElementEffectName, typeof(GameObject)) as GameObject;
                CurrentEffect = GameObject.Instantiate(EffectObj,ClickerEffectPointer.position, EffectObj.transform.rotation);
                if (!ParticleEffectsList.ContainsKey(ElementEffectName))
                    ParticleEffectsList.Add(ElementEffectName, new List<GameObject>());
                ParticleEffectsList[ElementEffectName].Add(CurrentEffect);
            }
            // A reused effect keeps its previous position and target while inactive, so it is
            // moved back to the pointer and retargeted at the enemy before activation.
            CurrentEffect.transform.position = ClickerEffectPointer.position;
            EffectSettings EffectSS = CurrentEffect.GetComponent<EffectSettings>();
            EffectSS.Target = enemyInfoClass.Object;
            CurrentEffect.SetActive(true);

            // Outside the boss room, the last StartInfo argument follows the player's
            // WalkingDirection: 1 passes false, -1 passes true, and any other value shows no enemy
            // text. The boss room always passes true.
            if (MessageEnemyIcon.Count > 0 && MessageEnemyText.Count > 0)
            {
                if (SceneManager.GetActiveScene().buildIndex != (int)AppSettings.LocationsTypes.Bossroom)
                {
                    if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                        global::UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo(enemyInfoClass.Object, MessageEnemyIcon, MessageEnemyText, true, false);
                    else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                        global::UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo(enemyInfoClass.Object, MessageEnemyIcon, MessageEnemyText, true, true);
                }
                else
                    global::UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo(enemyInfoClass.Object, MessageEnemyIcon, MessageEnemyText, true, true);
            }
            // Player reward text follows the same direction rule with no boss room case. It
            // appears only if the reward step filled both lists.
            if (MessageCharIcon.Count > 0 && MessageCharText.Count > 0)
            {
                if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
                    global::UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo(Characters.CharactersStorage.Instance.LocalPlayerObject, MessageCharIcon, MessageCharText, false, false);
                else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
                    global::UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo(Characters.CharactersStorage.Instance.LocalPlayerObject, MessageCharIcon, MessageCharText, false, true);
            }
            // The tutorial flag uses the same test that set the exhausted flag, so it is raised on
            // the hit that drains the element.
            bool ActivateTutorial = false;
            if (SelectedElement == SelectedElementClass.Thunder)
            {
                if (ElementsCharge.Thunder < AppSettings.SettingsGlobal.Instance.MagicForHit)
                    ActivateTutorial = true;
            }
            else if (SelectedElement == SelectedElementClass.Fire)
            {
                if (ElementsCharge.Fire < AppSettings.SettingsGlobal.Instance.MagicForHit)
                    ActivateTutorial = true;
            }
            else if (SelectedElement == SelectedElementClass.Blizzard)
            {
                if (ElementsCharge.Blizzard < AppSettings.SettingsGlobal.Instance.MagicForHit)
                    ActivateTutorial = true;
            }
            // Step 3 is checked before step 2 may be opened below, so step 3 can only start on a
            // later click once step 2 is complete.
            if (TutorialSystem.TutorialSystemUpdater.Instance != null && !TutorialSystem.TutorialSystemUpdater.Instance.Steps[3].StepComplete)
                if (TutorialSystem.TutorialSystemUpdater.Instance.Steps[2].StepComplete)
                {
                    TutorialSystem.TutorialSystemUpdater.Instance.TutorialStep(3);
                }
            // Step 2 starts on the draining hit if the tutorial instance exists, has at least
            // three steps and step 2 is not yet complete.
            if (ActivateTutorial)
                if (TutorialSystem.TutorialSystemUpdater.Instance != null && TutorialSystem.TutorialSystemUpdater.Instance.Steps.Count >= 3)
                {
                    if (!TutorialSystem.TutorialSystemUpdater.Instance.Steps[2].StepComplete)
                    {
                        TutorialSystem.TutorialSystemUpdater.Instance.TutorialStep(2);
                    }
                }
        }
    }
}
