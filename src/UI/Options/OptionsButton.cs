using UnityEngine;
using UnityEngine.UI;
using Audio;

namespace UI.Options
{
    public class OptionsButton : MonoBehaviour
    {
        public Transform CanvasTrans;

        /// <summary>
        /// One instance is kept and reused, shared by both options and shop.
        /// </summary>
        private GameObject InstantObject;

        /// <summary>
        /// Reuses the existing panel if present, so after the shop opens this shows the shop
        /// prefab.
        /// </summary>
        public void OpenOptions()
        {
            if(InstantObject == null)
            {
                GameObject cachedObject = ResourcesLoader.Loader.Load("UI/Options", typeof(GameObject)) as GameObject;
                InstantObject = Instantiate(cachedObject, cachedObject.transform.position, cachedObject.transform.rotation);
            }
            
            InstantObject.transform.parent = CanvasTrans;
            // Anchors cover the whole parent and offsets are zeroed, stretching the panel to fill
            // the canvas.
            RectTransform rect = InstantObject.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            InstantObject.GetComponent<OptionsUI>().OpenOptions();
        }

        /// <summary>
        /// Opens the shop through the same OptionsUI entry point as the options panel.
        /// </summary>
        public void OpenShop()
        {
            if (InstantObject == null)
            {
                GameObject cachedObject = ResourcesLoader.Loader.Load("UI/OptionsShop", typeof(GameObject)) as GameObject;
                InstantObject = Instantiate(cachedObject, cachedObject.transform.position, cachedObject.transform.rotation);
            }

            InstantObject.transform.parent = CanvasTrans;
            RectTransform rect = InstantObject.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            InstantObject.GetComponent<OptionsUI>().OpenOptions();
        }

        public void UIAudio(string Sound)
        {
            AudioMain.PlayUISound(Sound);
        }
    }
}
