/*
 * Serializable data describing a player character: account id, gender, name, stats, inventory,
 * equipment slots, tower floors and elemental resistances, with starting values set by the field
 * initializers.
 */
using System;
using System.Collections.Generic;
using InventorySystem.Classes;

namespace Characters.Parameters
{
    [Serializable]
    public class ParametersClass
    {
        public int AccID;
        public CharacterGenderState Gender;
        public string Name = string.Empty;
        public int Sprite = 1;
        public Parameters CharParametes = new Parameters();
        public List<int> LootItems = new List<int>();
        public DateTime CharacterDeath = DateTime.MinValue;
        public ElementsResistanceClass ElementsResistance = new ElementsResistanceClass();

        [Serializable]
        public class Parameters
        {
            public int SpeedBonus;
            public int Health = 20;
            public float ClickerHealth = 100f;
            public float _ClickerHealth = 100f;
            public int Mana = 4;
            public int Coins = 15;
            public int Bricks = 1;
            public int Strength = 1;
            public int Dexterity = 1;
            public int Luck = 1;
            public int Stamina = 1;
            public int Wisdom = 1;
            public int DistanceFromStart = 1;
            /// <summary>
            /// Read by ChatSystemChecker, which flips speech bubble text for the values 1 and -1;
            /// any other value leaves the text scale unchanged.
            /// </summary>
            public int WalkingDirection = 1;
            /// <summary>
            /// Three inventory views are kept: full items, a list of server ids with counts, and a
            /// dictionary of the same server item type. Keeping them consistent is up to the code
            /// that fills them.
            /// </summary>
            public List<ItemClass> InventroryItemsList = new List<ItemClass>();
            public List<ServerItemClass> InvItemsList = new List<ServerItemClass>();
            public Dictionary<int, ServerItemClass> InventroryItems = new Dictionary<int, ServerItemClass>();
            public EquipmentClass Equipment = new EquipmentClass();
            public List<int> TowerFloors = new List<int>();

            [Serializable]
            public class ServerItemClass
            {
                public int ID;
                /// <summary>
                /// A new entry counts as one item until ItemCount is set.
                /// </summary>
                public int ItemCount = 1;
            }

            [Serializable]
            public class EquipmentClass
            {
                public int Helmet;
                public int Armour;
                public int Shoes;
                public int Gloves;
                public int Weapon;
            }
        }

        [Serializable]
        public class ElementsResistanceClass
        {
            public int Thunder;
            public int Blizzard;
            public int Fire;
        }

        public enum CharacterGenderState
        {
            None,
            Male,
            Female
        }
    }
}
