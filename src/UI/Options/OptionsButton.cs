/*
 * Opens the options and shop panels under a canvas and plays UI sounds. Each panel is loaded and
 * instantiated on first use and kept in a field. On every call it is then reparented to
 * CanvasTrans, stretched to fill it and opened through its OptionsUI component.
 */
using UnityEngine;
using UnityEngine.UI;
using Audio;

namespace UI.Options
{
    public class OptionsButton : MonoBehaviour
    {
        public Transform CanvasTrans;

        /// <summary>
        /// One instance of each panel is kept and reused: the options and the shop.
        /// </summary>
        private GameObject InstantObject;
        private GameObject InstantShopObject;

        /// <summary>
        /// Reuses the existing options panel if present.
        /// </summary>
        public void OpenOptions()
        {
            // Unity's overloaded == also treats a destroyed panel as null, so a destroyed panel is
            // recreated here.
            if(InstantObject == null)
            {
                GameObject cachedObject = ResourcesLoader.Loader.Load("UI/Options", typeof(GameObject)) as GameObject;
                InstantObject = Instantiate(cachedObject, cachedObject.transform.position, cachedObject.transform.rotation);
            }
            
            // Reparenting happens on every call, so the panel follows whatever CanvasTrans is set
            // at the time.
            InstantObject.transform.parent = CanvasTrans;
            RectTransform rect = InstantObject.GetComponent<RectTransform>();
            // Anchors at 0 and 1 with zero offsets make the panel fill its parent exactly.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            InstantObject.GetComponent<OptionsUI>().OpenOptions();
        }

        public void OpenShop()
        {
            if (InstantShopObject == null)
            {
                GameObject cachedObject = ResourcesLoader.Loader.Load("UI/OptionsShop", typeof(GameObject)) as GameObject;
                InstantShopObject = Instantiate(cachedObject, cachedObject.transform.position, cachedObject.transform.rotation);
            }

            InstantShopObject.transform.parent = CanvasTrans;
            RectTransform rect = InstantShopObject.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            // The shop prefab is opened through OptionsUI as well, so it must carry that
            // component.
            InstantShopObject.GetComponent<OptionsUI>().OpenOptions();
        }

        public void UIAudio(string Sound)
        {
            AudioMain.PlayUISound(Sound);
        }
    }
}
