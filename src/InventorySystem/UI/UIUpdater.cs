/*
 * Keeps the inventory list UI in step with the player's items, one row per item ID. Awake
 * registers this component as InventoryMain.UpdateForUI so that InventoryMain can call AddItem and
 * DropItem when counts change. OpenInventory builds or refreshes a row for every owned entry. Rows
 * are cached in two static pools shared by all instances and kept across scene loads: live rows by
 * item ID, and hidden rows waiting for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InventorySystem.UI
{
	public class UIUpdater : MonoBehaviour {

		public Transform ContentObject;
		public UnityEngine.UI.Text ItemsCounter;

		public UIItemElement ItemPrefab;

		/// <summary>
		/// A row destroyed with its scene stays here as a key whose value compares equal to null in
		/// Unity; the checks below treat that as no row.
		/// </summary>
		public static Dictionary<int, UIItemElement> ItemElementsPool = new Dictionary<int, UIItemElement>();
		/// <summary>
		/// Rows hidden when their item's count dropped to zero, reused before a new copy of the
		/// prefab is made.
		/// </summary>
		public static List<UIItemElement> DisableItemElementsPool = new List<UIItemElement>();

		public GameObject EmptyElement;

		static bool ActiveFrame = false;

        private void Awake()
        {
            InventorySystem.InventoryMain.UpdateForUI = this;
            // Only the hidden list is cleared; stale entries in the ID map are replaced on demand
            // through the null checks.
            DisableItemElementsPool.Clear();
        }
        void LateUpdate()
        {
            ActiveFrame = false;
        }

        /// <summary>
        /// Sums ItemCount over every entry while creating or refreshing its row, so counts 3 and 2
        /// show "5/0". EmptyElement, when set, is shown only for a total of 0.
        /// </summary>
        public void OpenInventory()
        {
            int Count = 0;
            foreach (KeyValuePair<int, Characters.Parameters.ParametersClass.Parameters.ServerItemClass> Element in Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems)
            {
                Count += Element.Value.ItemCount;
                // Indexes ItemsDictionary directly, so every inventory ID must exist in the
                // settings.
                AddElementInUIList(AppSettings.SettingsGlobal.Instance.ItemsDictionary[Element.Key]);
            }
            if (EmptyElement != null)
            {
                if (Count == 0)
                {
                    EmptyElement.SetActive(true);
                }
                else
                {
                    EmptyElement.SetActive(false);
                }
            }
            ItemsCounter.text = Count + "/" + 0;
        }
		/// <summary>
		/// Picks a row in this order: the live row for this ID, then the first hidden row, else the
		/// prefab itself as a sign that a copy is needed. Fields are written before cloning, so in
		/// the prefab case they land on the prefab and reach the new row through Instantiate.
		/// </summary>
		void AddElementInUIList(InventorySystem.Classes.ItemClass value)
		{
			if (value == null)
            {
                return;
            }
            try
            {
                UIItemElement newItem = ItemPrefab;
                if (ItemElementsPool.ContainsKey(value.ID) && ItemElementsPool[value.ID] != null)
                {
                    newItem = ItemElementsPool[value.ID];
                }
                else if (DisableItemElementsPool.Count > 0)
                {
                    newItem = DisableItemElementsPool[0];
                }

                newItem.ItemID = value.ID;
                Sprite icon = ResourcesLoader.Loader.Load("ItemsIcons/" + value.ItemIcon, typeof(Sprite)) as Sprite;
                newItem.IconImage.sprite = icon;
                newItem.ItemName.text = TranslationEngine.Instance.Trans[value.Localaise_Name];
                // The ID must already be in InventroryItems, because the count is read from there.
                newItem.Counter.text = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[value.ID].ItemCount.ToString();

                GameObject items_gameobject = newItem.gameObject;
                if (newItem == ItemPrefab)
                {
                    items_gameobject = Instantiate(ItemPrefab.gameObject);
                    items_gameobject.transform.parent = ContentObject;
                    items_gameobject.transform.localScale = Vector3.one;
                    newItem = items_gameobject.GetComponent<UIItemElement>();
                }
                else if (DisableItemElementsPool.Count > 0 && newItem == DisableItemElementsPool[0])
                {
                    // A reused hidden row leaves the hidden list before it is shown and registered
                    // under its new ID.
                    DisableItemElementsPool.RemoveAt(0);
                }
                items_gameobject.SetActive(true);
                if (!ItemElementsPool.ContainsKey(value.ID))
                {
                    ItemElementsPool.Add(value.ID, newItem);
                }
                else
                {
                    ItemElementsPool[value.ID] = newItem;
                }
            }
            catch { }
        }
        /// <summary>
        /// A count of 0 or less hides the row and moves it to the hidden pool; a positive count
        /// only updates its label. IDs with no live row are ignored, and the total counter is not
        /// changed.
        /// </summary>
        public void DropItem(int ItemID, int NewCount)
        {
            if(ItemElementsPool.ContainsKey(ItemID) && ItemElementsPool[ItemID] != null)
            {
                if(NewCount <= 0)
                {
                    ItemElementsPool[ItemID].gameObject.SetActive(false);
                    DisableItemElementsPool.Add(ItemElementsPool[ItemID]);
                    ItemElementsPool.Remove(ItemID);
                }
                else
                {
                    ItemElementsPool[ItemID].Counter.text = NewCount.ToString();
                }
            }
        }

        /// <summary>
        /// An existing row gets only its label updated. A missing row is built, and the total
        /// counter is recomputed as in OpenInventory.
        /// </summary>
        public void AddItem(int ItemID, int NewCount)
        {
            // A key whose row was destroyed (a scene reload) gets a new row below.
            if (ItemElementsPool.ContainsKey(ItemID) && ItemElementsPool[ItemID] != null)
            {
                try
                {
                    ItemElementsPool[ItemID].Counter.text = NewCount.ToString();
                }
                catch { }
            }
            else
            {
                AddElementInUIList(AppSettings.SettingsGlobal.Instance.ItemsDictionary[ItemID]);
                int Count = 0;
                foreach (KeyValuePair<int, Characters.Parameters.ParametersClass.Parameters.ServerItemClass> Element in Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems)
                {
                    Count += Element.Value.ItemCount;
                }
                try
                {
                    ItemsCounter.text = Count + "/" + 0;
                }
                catch { }
            }
        }
    }
}
