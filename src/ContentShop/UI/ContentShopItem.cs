/*
 * Binds one shop button to a store product. Start registers the button with its entry in
 * ContentShopMain.ContentDic, fills the title and price from the store's localized metadata, and
 * then dims the button if a saved preference marks the product as bought. BuyProductID forwards
 * taps with IAPID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace ContentShop.UI
{
	public class ContentShopItem : MonoBehaviour
	{
		[Serializable]
		public class CheckIfPurchasedClass
		{
			public bool Enable;

			public string PrefsName;

			public int Value;
		}

		public string IAPID;

		public Text Title;

		public Text Price;

		public CheckIfPurchasedClass CheckIfPurchased = new CheckIfPurchasedClass();

		private void Start()
		{
			if (ContentShopMain.ContentDic.ContainsKey(IAPID))
			{
				ContentShopMain.ContentDic[IAPID].UIElement = this;
			}
			// The item hides only when the store is uninitialized and the active scene has build
			// index 1. Otherwise the labels are filled only if the store knows IAPID.
			if (!ContentShopMain.Instance.IsInitialized() && SceneManager.GetActiveScene().buildIndex == 1)
			{
				gameObject.SetActive(false);
			}
			else
			{
				if (ContentShopMain.m_StoreController.products.WithID(IAPID) != null)
				{
					if (!gameObject.activeSelf)
					{
						gameObject.SetActive(true);
					}
					Title.text = ContentShopMain.m_StoreController.products.WithID(IAPID).metadata.localizedTitle;
					Price.text = ContentShopMain.m_StoreController.products.WithID(IAPID).metadata.localizedPriceString;
				}
				CheckParchased();
			}
		}

		public void CheckParchased()
		{
			if (CheckIfPurchased.Enable)
			{
				CanvasGroup canvasGroup = ((Component)this).GetComponent<CanvasGroup>();
				if (canvasGroup != null)
				{
					// The group is reset to full and clickable first, so a later call also un-dims
					// the item after the saved value changes.
					canvasGroup.alpha = 1f;
					canvasGroup.interactable = true;
				}
				if (AppSettings.PlayerPrefsLoader.HasKey(CheckIfPurchased.PrefsName) && AppSettings.PlayerPrefsLoader.GetInt(CheckIfPurchased.PrefsName) == CheckIfPurchased.Value && canvasGroup != null)
				{
					canvasGroup.alpha = 0.5f;
					canvasGroup.interactable = false;
				}
			}
		}

		public void BuyProductID()
		{
			ContentShopMain.Instance.BuyProductID(IAPID);
		}
	}
}
