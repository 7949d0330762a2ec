/*
 * Builds and maintains the rows of the town shop list. OpenShop, at most once per frame, hides
 * every row in the static ItemElementsPool and moves it to DisableItemElementsPool for reuse. It
 * then creates a row for each item the player's current town stocks. AddElementInUIList fills a
 * reused row or clones the template and registers the row by item ID; CityShopMain reads that map
 * to update counts after a purchase. DropItem and AddItem change a single row in place.
 */
using System.Collections.Generic;
using AppSettings;
using Characters;
using InventorySystem.Classes;
using InventorySystem.UI;
using ResourcesLoader;
using UnityEngine;

namespace CityShop.UI
{
    public class CityShopUIUpdater : MonoBehaviour
    {
        public Transform ContentObject;
        public UIItemElement ItemPrefab;

        /// <summary>
        /// Both pools are static, so they are shared across instances and kept between scene loads;
        /// Start clears only the disabled pool.
        /// </summary>
        public static Dictionary<int, UIItemElement> ItemElementsPool = new Dictionary<int, UIItemElement>();
        public static List<UIItemElement> DisableItemElementsPool = new List<UIItemElement>();

        /// <summary>
        /// Cleared each LateUpdate, so a second OpenShop in the same frame does nothing.
        /// </summary>
        private static bool ActiveFrame = false;

        // Start is called before the first frame update
        void Start()
        {
            CityShopMain.UpdateForUI = this;
            DisableItemElementsPool.Clear();
        }

        private void LateUpdate()
        {
            ActiveFrame = false;
        }

        public void OpenShop()
        {
            if (ActiveFrame)
            {
                return;
            }
            ActiveFrame = true;


            //Очищаем список
            foreach (var item in ItemElementsPool)
            {
                // Null entries are skipped when rows are recycled.
                if (item.Value != null)
                {
                    item.Value.gameObject.SetActive(false);
                    DisableItemElementsPool.Add(item.Value);
                }
            }
            // The map is emptied after the loop because it cannot be changed while it is being
            // enumerated.
            ItemElementsPool.Clear();


            // Same town lookup as in CityShopMain: the first city whose DistanceFromStart equals
            // the player's supplies CityID.
            int CityID = 0;
            //Определяем город
            for (int i = 0; i < SettingsGlobal.Instance.CitiesList.Count; i++)
            {
                if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart ==
                    SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                {
                    CityID = SettingsGlobal.Instance.CitiesList[i].ID;
                    break;
                }
            }

            //Если не нашли--выходим
            if (CityID == 0) { return; }

            // One row per stocked entry, in the dictionary's enumeration order.
            foreach (var item in SettingsGlobal.Instance.CitiesDictionary[CityID].ItemsInShopDictinary)
            {
                AddElementInUIList(item.Value);
            }
        }

        private void AddElementInUIList(SettingsGlobal.CitiesClass.ItemsInShopClass value)
        {
            // Items missing from the global table get no row.
            if (!SettingsGlobal.Instance.ItemsDictionary.ContainsKey(value.ID))
            {
                return;
            }

            var NewItem = SettingsGlobal.Instance.ItemsDictionary[value.ID];
            // The displayed price is the stock cost in hundreds, rounded, so 2500 shows as 25.
            int RealCost = Mathf.RoundToInt(value.Cost / 100f);

            // With no spare row, the data is written onto the template itself, and the clone made
            // below copies those values.
            UIItemElement Element = ItemPrefab;
            if (DisableItemElementsPool.Count > 0)
            {
                Element = DisableItemElementsPool[0];
            }

            Element.ItemID = value.ID;

            //Иконка предмета
            Sprite Icon = Loader.Load("ItemsIcons/" + NewItem.ItemIcon, typeof(Sprite)) as Sprite;
            Element.IconImage.sprite = Icon;

            //Имя предмета
            Element.ItemName.text = TranslationEngine.Instance.Trans[NewItem.Localaise_Name];
            //Цена предмета
            if (value.Cost > CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins)
            {
                //Если не хватает денег, подсвечиваем красным
                Element.Counter.text = "<color=red>" + RealCost + "</color>";
            }
            else
            {
                Element.Counter.text = RealCost.ToString();
            }

            GameObject RowObject = Element.gameObject;
            // A reused row is taken off the front of the disabled pool only after it has been
            // filled.
            if (DisableItemElementsPool.Count == 0)
            {
                RowObject = Instantiate(ItemPrefab.gameObject);
                RowObject.transform.parent = ContentObject;
                RowObject.transform.localScale = Vector3.one;
                Element = RowObject.GetComponent<UIItemElement>();
            }
            else
            {
                DisableItemElementsPool.RemoveAt(0);
            }

            RowObject.SetActive(true);

            // A repeated ID replaces the mapping with the newer row.
            if (!ItemElementsPool.ContainsKey(value.ID))
            {
                ItemElementsPool.Add(value.ID, null);
            }
            ItemElementsPool[value.ID] = Element;
        }

        /// <summary>
        /// A count of zero or less retires the row to the disabled pool; any other count is written
        /// into the row panel's owned count, as BuyItem does.
        /// </summary>
        public void DropItem(int ItemID, int NewCount)
        {
            if (ItemElementsPool.ContainsKey(ItemID))
            {
                if (NewCount <= 0)
                {
                    ItemElementsPool[ItemID].gameObject.SetActive(false);
                    DisableItemElementsPool.Add(ItemElementsPool[ItemID]);
                    ItemElementsPool.Remove(ItemID);
                }
                else
                {
                    ItemElementsPool[ItemID].AdditionalElement.YouHaveValue.text = NewCount.ToString();
                }
            }
        }

        /// <summary>
        /// Writes NewCost into the Counter of an existing row, or builds a new row from CityID's
        /// stock entry, which must contain ItemID.
        /// </summary>
        public void AddItem(int CityID, int ItemID, int NewCost)
        {
            if (!SettingsGlobal.Instance.ItemsDictionary.ContainsKey(ItemID))
            {
                return;
            }

            if (ItemElementsPool.ContainsKey(ItemID))
            {
                ItemElementsPool[ItemID].Counter.text = NewCost.ToString();
            }
            else
            {
                AddElementInUIList(SettingsGlobal.Instance.CitiesDictionary[CityID].ItemsInShopDictinary[ItemID]);
            }
        }
    }
}
