using System;

namespace InventorySystem.Classes
{
    /// <summary>
    /// An item as the settings JSON describes it (SettingsGlobal.ItemsList). Costs are in
    /// hundredths of a shown coin; DropChance is a percent.
    /// </summary>
    [Serializable]
    public class ItemClass
    {
        public int ID;
        public string ItemIcon = string.Empty;
        public string Localaise_Name = string.Empty;
        public ItemTypeClass ItemType;
        public int ItemCost;
        public int DropChance;
        /// <summary>
        /// How many units one drop gives; in an old saved inventory list, how many are owned.
        /// </summary>
        public int ItemCount = 1;
        public ParametersEffectsClass ParametersEffects = new ParametersEffectsClass();

        /// <summary>
        /// What wearing the item adds to the wearer's parameters.
        /// </summary>
        [Serializable]
        public class ParametersEffectsClass
        {
            public int Strength;
            public int Dexterity;
            public int Luck;
            public int Stamina;
            public int Wisdom;
        }
    }
}
