using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The icons on the right of the screen; the chat icon carries a badge with the number of
    /// unread messages, hidden at 0. The number is kept across scenes.
    /// </summary>
    public class RightSideIcons : MonoBehaviour
    {
        public GameObject ChatBadge;
        public Text ChatBadgeText;

        private static RightSideIcons Instance;

        private static int ChatMessages;

        void Awake()
        {
            Instance = this;
            ShowChatMessages();
        }

        public static void SetChatMessages(int unread)
        {
            ChatMessages = unread;
            if (Instance != null)
            {
                Instance.ShowChatMessages();
            }
        }

        void ShowChatMessages()
        {
            ChatBadgeText.text = ChatMessages.ToString();
            ChatBadge.SetActive(ChatMessages > 0);
        }
    }
}
