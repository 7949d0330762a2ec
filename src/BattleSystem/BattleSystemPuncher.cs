/*
 * Resolves one melee attack between two characters and applies its damage to the defender. Punch
 * starts from each side's five base stats, adds the stat effects of every equipped item found in
 * the global item dictionary, and floors each total at 1. It then rolls for a hit, for damage and
 * for a critical, in that order. A successful hit subtracts the damage from the defender's Health
 * directly, so the call changes the defending character as well as returning a DamageInfoClass
 * report. A miss returns the report with every flag false and Damage at 0, and leaves both
 * characters untouched.
 */
using UnityEngine;
using Characters.Parameters;

namespace BattleSystem
{
    public class BattleSystemPuncher
    {

        /// <summary>
        /// Result of one Punch call. A miss leaves all three flags false and Damage at its default
        /// 0. On a hit, Damage holds the amount actually taken from Health, after any critical
        /// bonus or the undead override.
        /// </summary>
        public class DamageInfoClass
        {
            public bool HitSuccess = false;
            public bool CriticalSuccess = false;
            public bool TargetDeath = false;
            public int Damage;
        }

        /// <summary>
        /// undead replaces the damage the formula produced with a small random amount. This happens
        /// only after the hit and critical rolls are made, so HitSuccess and CriticalSuccess still
        /// reflect those rolls.
        /// </summary>
        public static DamageInfoClass Punch(ParametersClass Attacking, ParametersClass Defending, bool undead = false)
        {
            DamageInfoClass DamageInfo = new DamageInfoClass();

            // These are working copies of the base stats. Item bonuses are added to these locals,
            // so equipment does not change the characters' stored stats here.
            int AttackerStrength = Attacking.CharParametes.Strength;
            int AttackerDexterity = Attacking.CharParametes.Dexterity;
            int AttackerLuck = Attacking.CharParametes.Luck;
            int AttackerStamina = Attacking.CharParametes.Stamina;
            int AttackerWisdom = Attacking.CharParametes.Wisdom;

            int DefenderStrength = Defending.CharParametes.Strength;
            int DefenderDexterity = Defending.CharParametes.Dexterity;
            int DefenderLuck = Defending.CharParametes.Luck;
            int DefenderStamina = Defending.CharParametes.Stamina;
            int DefenderWisdom = Defending.CharParametes.Wisdom;


            //Слоты аттакующего
            if (Attacking.CharParametes.Equipment.Armour != 0)
            {
                // A slot value of 0 means the slot is empty. A nonzero item id missing from
                // ItemsDictionary is skipped instead of reaching the indexer, which would throw
                // KeyNotFoundException. Each item found adds its ParametersEffects to all five
                // stats. An effect below zero lowers a stat, and the floor further down keeps the
                // total from dropping under 1.
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Attacking.CharParametes.Equipment.Armour) == true)
                {
                    AttackerStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Armour].ParametersEffects.Strength;
                    AttackerDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Armour].ParametersEffects.Dexterity;
                    AttackerLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Armour].ParametersEffects.Luck;
                    AttackerStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Armour].ParametersEffects.Stamina;
                    AttackerWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Armour].ParametersEffects.Wisdom;
                }
            }

            // Gloves, helmet, shoes and weapon follow the same rule as armour, so each total is
            // the base plus the sum of up to five item effects. Example: Strength 4 with armour +2
            // and weapon +3 gives 9.
            if (Attacking.CharParametes.Equipment.Gloves != 0)
            {
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Attacking.CharParametes.Equipment.Gloves) == true)
                {
                    AttackerStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Gloves].ParametersEffects.Strength;
                    AttackerDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Gloves].ParametersEffects.Dexterity;
                    AttackerLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Gloves].ParametersEffects.Luck;
                    AttackerStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Gloves].ParametersEffects.Stamina;
                    AttackerWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Gloves].ParametersEffects.Wisdom;
                }
            }

            if (Attacking.CharParametes.Equipment.Helmet != 0)
            {
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Attacking.CharParametes.Equipment.Helmet) == true)
                {
                    AttackerStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Helmet].ParametersEffects.Strength;
                    AttackerDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Helmet].ParametersEffects.Dexterity;
                    AttackerLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Helmet].ParametersEffects.Luck;
                    AttackerStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Helmet].ParametersEffects.Stamina;
                    AttackerWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Helmet].ParametersEffects.Wisdom;
                }
            }

            if (Attacking.CharParametes.Equipment.Shoes != 0)
            {
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Attacking.CharParametes.Equipment.Shoes) == true)
                {
                    AttackerStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Shoes].ParametersEffects.Strength;
                    AttackerDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Shoes].ParametersEffects.Dexterity;
                    AttackerLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Shoes].ParametersEffects.Luck;
                    AttackerStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Shoes].ParametersEffects.Stamina;
                    AttackerWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Shoes].ParametersEffects.Wisdom;
                }
            }

            if (Attacking.CharParametes.Equipment.Weapon != 0)
            {
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Attacking.CharParametes.Equipment.Weapon) == true)
                {
                    AttackerStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Weapon].ParametersEffects.Strength;
                    AttackerDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Weapon].ParametersEffects.Dexterity;
                    AttackerLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Weapon].ParametersEffects.Luck;
                    AttackerStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Weapon].ParametersEffects.Stamina;
                    AttackerWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Attacking.CharParametes.Equipment.Weapon].ParametersEffects.Wisdom;
                }
            }
            


            //Слоты защищающегося
            if (Defending.CharParametes.Equipment.Armour != 0)
            {
                // The defender's five slots are summed the same way. Of the defender's totals,
                // Dexterity sets the hit chance and Stamina sets the critical chance.
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Defending.CharParametes.Equipment.Armour) == true)
                {
                    DefenderStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Armour].ParametersEffects.Strength;
                    DefenderDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Armour].ParametersEffects.Dexterity;
                    DefenderLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Armour].ParametersEffects.Luck;
                    DefenderStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Armour].ParametersEffects.Stamina;
                    DefenderWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Armour].ParametersEffects.Wisdom;
                }
            }

            if (Defending.CharParametes.Equipment.Gloves != 0)
            {
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Defending.CharParametes.Equipment.Gloves) == true)
                {
                    DefenderStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Gloves].ParametersEffects.Strength;
                    DefenderDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Gloves].ParametersEffects.Dexterity;
                    DefenderLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Gloves].ParametersEffects.Luck;
                    DefenderStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Gloves].ParametersEffects.Stamina;
                    DefenderWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Gloves].ParametersEffects.Wisdom;
                }
            }

            if (Defending.CharParametes.Equipment.Helmet != 0)
            {
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Defending.CharParametes.Equipment.Helmet) == true)
                {
                    DefenderStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Helmet].ParametersEffects.Strength;
                    DefenderDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Helmet].ParametersEffects.Dexterity;
                    DefenderLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Helmet].ParametersEffects.Luck;
                    DefenderStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Helmet].ParametersEffects.Stamina;
                    DefenderWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Helmet].ParametersEffects.Wisdom;
                }
            }

            if (Defending.CharParametes.Equipment.Shoes != 0)
            {
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Defending.CharParametes.Equipment.Shoes) == true)
                {
                    DefenderStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Shoes].ParametersEffects.Strength;
                    DefenderDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Shoes].ParametersEffects.Dexterity;
                    DefenderLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Shoes].ParametersEffects.Luck;
                    DefenderStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Shoes].ParametersEffects.Stamina;
                    DefenderWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Shoes].ParametersEffects.Wisdom;
                }
            }

            if (Defending.CharParametes.Equipment.Weapon != 0)
            {
                if (AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Defending.CharParametes.Equipment.Weapon) == true)
                {
                    DefenderStrength += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Weapon].ParametersEffects.Strength;
                    DefenderDexterity += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Weapon].ParametersEffects.Dexterity;
                    DefenderLuck += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Weapon].ParametersEffects.Luck;
                    DefenderStamina += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Weapon].ParametersEffects.Stamina;
                    DefenderWisdom += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Defending.CharParametes.Equipment.Weapon].ParametersEffects.Wisdom;
                }
            }


            // Every total is floored at 1 after all items are added. Equipment penalties can lower
            // a stat to 1 but never to 0 or below, so the chance formulas never see a non-positive
            // stat.
            if (AttackerStrength < 1) { AttackerStrength = 1; }
            if (AttackerDexterity < 1) { AttackerDexterity = 1; }
            if (AttackerLuck < 1) { AttackerLuck = 1; }
            if (AttackerStamina < 1) { AttackerStamina = 1; }
            if (AttackerWisdom < 1) { AttackerWisdom = 1; }

            if (DefenderStrength < 1) { DefenderStrength = 1; }
            if (DefenderDexterity < 1) { DefenderDexterity = 1; }
            if (DefenderLuck < 1) { DefenderLuck = 1; }
            if (DefenderStamina < 1) { DefenderStamina = 1; }
            if (DefenderWisdom < 1) { DefenderWisdom = 1; }







            // Hit chance starts at 80 and moves 5 percent for each point of attacker Luck over
            // defender Dexterity. Example: Luck 6 against Dexterity 3 gives 80 + 15 = 95. Luck 1
            // against Dexterity 20 gives 80 - 95 = -15, which the clamp raises to 10. Hit chance
            // therefore always ends between 10 and 95.
            int HitChance = 80 + (AttackerLuck - DefenderDexterity) * 5;

            if (HitChance > 95)
            {
                HitChance = 95;
            }
            if (HitChance < 10)
            {
                HitChance = 10;
            }


            // This is the damage roll, from 1 to 100, because UnityEngine's integer Random.Range
            // excludes its upper bound. It is drawn before the hit check, so a miss still consumes
            // one random value.
            int DamageGenarator = Random.Range(1, 101);

            // A second, separate roll from 1 to 100 decides the hit. With HitChance 90, rolls of 1
            // to 90 hit and rolls of 91 to 100 miss.
            if (Random.Range(1, 101) <= HitChance)
            {
                DamageInfo.HitSuccess = true;

                //Словить урон
                int FinalDamage = AttackerStrength*AppSettings.SettingsGlobal.Instance.StrengthModify;
                // The roll adds that percent of the base, rounded: a base of 250 with a roll of 40
                // gives 100, for a total of 350.
                int Modify =  Mathf.RoundToInt(FinalDamage / 100f * DamageGenarator);
                // The roll runs from 1 to 100, so damage without a critical ranges from the base
                // plus 1 percent up to double the base. With a base of 200 that is 202 to 400.
                DamageInfo.Damage = FinalDamage + Modify;
                // Strength is at least 1 and the added percent has the same sign as the base.
                // Damage can therefore fall below 0 only if StrengthModify is negative, and the
                // clamp keeps such a hit from raising Health.
                if (DamageInfo.Damage < 0)
                {
                    DamageInfo.Damage = 0;
                }


                //КРИт
                int CriticalHitChance = 50 + (AttackerStrength - DefenderStamina) * 5;

                // Critical chance is 50 plus 5 for each point of attacker Strength over defender
                // Stamina. It is capped at 95, but it has no lower clamp. Example: Strength 10
                // against Stamina 4 gives 80. Strength 1 against Stamina 20 gives -45, and since
                // the roll is at least 1, no critical can happen.
                if (CriticalHitChance > 95)
                {
                    CriticalHitChance = 95;
                }

                // The critical roll is reused as the bonus percent, so a critical adds at most
                // CriticalHitChance percent. With a chance of 80, a critical adds between 1 and 80
                // percent of the damage.
                int CriticalGenerator = Random.Range(1, 101);
                if (CriticalGenerator <= CriticalHitChance)
                {
                    // The bonus is a percent of the already rolled damage, so the two rolls
                    // compound. A hit at double the base can reach nearly four times the base with
                    // a critical.
                    DamageInfo.CriticalSuccess = true;
                    // The same percent rule: damage 330 with a roll of 30 adds 99.
                    DamageInfo.Damage += Mathf.RoundToInt(DamageInfo.Damage / 100f * CriticalGenerator);

                }

                // The undead override runs after the critical bonus and discards it. Damage
                // becomes 1 to 5 whatever the stats, while CriticalSuccess stays as rolled.
                if (undead ==true)
                {
                    DamageInfo.Damage = Random.Range(1,6);
                }


                //Ударяем по цели
                Defending.CharParametes.Health -= DamageInfo.Damage;
                // TargetDeath is set whenever Health ends at 0 or below. This includes a defender
                // whose Health was already at or below 0 before this hit.
                if (Defending.CharParametes.Health <= 0)
                {
                    DamageInfo.TargetDeath = true;
                }

            }

            return DamageInfo;
        }
    }
}
