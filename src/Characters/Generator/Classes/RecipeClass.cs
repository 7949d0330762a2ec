/*
 * Describes a character's look as a gender, skin and hair numbers, plus equipment slot numbers.
 * Character creation parses it from and writes it to JSON with JsonUtility.
 */
using System;
using UnityEngine;

namespace Characters.Generator.Classes
{
    [Serializable]
    public class RecipeClass
    {
        public enum GenderClass
        {
            Male,
            Female,
            None
        }

        public GenderClass Gender;
        public int SkinType;
        public int Hairs;

        [Serializable]
        public class EquipmentClass
        {
            public int Helmet;
            public int Armour;
            public int Shoes;
            public int Gloves;
            public int Weapon;
        }
        public EquipmentClass Equipment = new EquipmentClass();
    }
}
