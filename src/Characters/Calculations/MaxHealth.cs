/*
 * Computes maximum health as base stamina plus the stamina bonuses of up to five equipped slots,
 * multiplied by the global HealthModify. A slot counts only if its item id is nonzero and found in
 * ItemsDictionary, so unknown ids are skipped rather than throwing. A negative bonus total is
 * raised to 0, so items never lower health below the base. For example, with Stamina 10, bonuses
 * of +3 and −1 and HealthModify 5, the result is (10+2)*5 = 60.
 */
using Characters.Parameters;
using UnityEngine;

namespace Characters.Calculations
{
    public class MaxHealth
    {
        public static int Calculate(ParametersClass Params)
        {
            int bonusStats = 0;

            // An id of 0 means the slot is empty; the ContainsKey guard keeps a missing item from
            // raising KeyNotFoundException.
            if (Params.CharParametes.Equipment.Armour != 0 && AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Params.CharParametes.Equipment.Armour))
            {
                bonusStats += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Params.CharParametes.Equipment.Armour].ParametersEffects.Stamina;
            }

            if (Params.CharParametes.Equipment.Gloves != 0 && AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Params.CharParametes.Equipment.Gloves))
            {
                bonusStats += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Params.CharParametes.Equipment.Gloves].ParametersEffects.Stamina;
            }

            if (Params.CharParametes.Equipment.Helmet != 0 && AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Params.CharParametes.Equipment.Helmet))
            {
                bonusStats += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Params.CharParametes.Equipment.Helmet].ParametersEffects.Stamina;
            }

            if (Params.CharParametes.Equipment.Shoes != 0 && AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Params.CharParametes.Equipment.Shoes))
            {
                bonusStats += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Params.CharParametes.Equipment.Shoes].ParametersEffects.Stamina;
            }

            if (Params.CharParametes.Equipment.Weapon != 0 &&
                AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(Params.CharParametes.Equipment.Weapon))
            {
                bonusStats += AppSettings.SettingsGlobal.Instance.ItemsDictionary[Params.CharParametes.Equipment.Weapon].ParametersEffects.Stamina;
            }

            // The clamp applies to the summed bonus, not to each slot: +2 and −5 give 0, not +2.
            if (bonusStats < 0)
            {
                bonusStats = 0;
            }

            return (Params.CharParametes.Stamina + bonusStats) * AppSettings.SettingsGlobal.Instance.HealthModify;
        }
    }
}
