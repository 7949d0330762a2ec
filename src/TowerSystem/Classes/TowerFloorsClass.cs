/*
 * Plain data with no behaviour; the Serializable attributes let Unity store instances and the
 * nested effects object inside other serialized data.
 */
using UnityEngine;

namespace TowerSystem.Classes {
    [System.Serializable]
    public class TowerFloorsClass {
        public int ID;
        public string Localise_Name = string.Empty;
        public string FloorImage = string.Empty;
        public string IconImage = string.Empty;
        public string PrefabName = "TowerFloorPrefab";
        public float FloorHeight = 5.0f;
        public int Cost = 1;
        /// <summary>
        /// Initialised inline so a newly created floor starts with an effects object rather than
        /// null, its three values defaulting to zero.
        /// </summary>
        public ElementalEffectsClass ElementalEffects = new ElementalEffectsClass();

        [System.Serializable]
        public class ElementalEffectsClass {
            public int Thunder;
            public int Blizzard;
            public int Fire;
        }
    }
}
