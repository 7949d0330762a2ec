using UnityEngine;
using UnityEngine.UI;

namespace UI.EventMessage
{
    /// <summary>
    /// Pop-up telling the player of something that happened (e.g. coins lost while away): a text
    /// with an icon from Resources. Open shows it; it stays until Close, or with autoClose it closes
    /// itself after CloseTime seconds.
    /// </summary>
    public class EventMessageMain : MonoBehaviour
    {
        public static EventMessageMain Instance { set; get; }

        public GameObject Panel;
        public Text Text;
        public Image Icon;

        const float CloseTime = 5f;

        private float CloseTimer;

        void Awake()
        {
            Instance = this;
            Panel.SetActive(false);
        }

        void Update()
        {
            if (CloseTimer > 0f)
            {
                CloseTimer -= Time.deltaTime;
                if (CloseTimer <= 0f)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Does nothing in a scene without the pop-up.
        /// </summary>
        public static void Open(string text, string icon, bool autoClose)
        {
            if (Instance == null)
            {
                return;
            }
            Instance.Text.text = text;
            Sprite sprite = ResourcesLoader.Loader.Load(icon, typeof(Sprite)) as Sprite;
            if (sprite != null)
            {
                Instance.Icon.sprite = sprite;
            }
            Instance.CloseTimer = autoClose ? CloseTime : 0f;
            Instance.Panel.SetActive(true);
            Debug.Log(text);
        }

        public void Close()
        {
            CloseTimer = 0f;
            Panel.SetActive(false);
        }
    }
}
