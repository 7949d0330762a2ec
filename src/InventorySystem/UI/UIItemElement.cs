/*
 * Holds one inventory item's ID and the references to its icon, name, counter and additional
 * element.
 */
using Characters;
using InventorySystem.Classes;
using UnityEngine;
using UnityEngine.UI;

namespace InventorySystem.UI
{
    public class UIItemElement : MonoBehaviour
    {
        public int ItemID = 0;
        public Image IconImage;
        public Text ItemName;
        public Text Counter;

        public UIItemAdditional AdditionalElement;
    }
}
