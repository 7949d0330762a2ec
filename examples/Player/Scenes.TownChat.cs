// Scene 2, the town's chat: the checker that polls the server and walks other players' heroes
// across with their messages, the bad-word list, the chat window (closed until its icon is tapped)
// and the side icons with the unread badge.
using System.Collections.Generic;
using ChatSystem;
using ChatSystem.UI;
using HelpersScript;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void TownChat()
        {
            // One checker a scene, not kept across loads: the figures it pools belong to the scene.
            var checker = Add<ChatSystemChecker>("Chat");
            checker.ShowChatCharacters = true;
            // Entries are read as regex alternatives, case-insensitive.
            checker.gameObject.AddComponent<BadwordsFilter>().BadWordsList = new List<string> { "fuck", "shit", "bitch", "bastard", "asshole" };

            // The window is built closed, so its Awake (ChatSystemMain.UI) runs when it first opens.
            var window = new GameObject("ChatWindow");
            window.SetActive(false);
            var updater = window.AddComponent<ChatSystemUpdater>();
            var content = new GameObject("Content");
            content.transform.SetParent(window.transform, false);
            // The row template: hidden; LoadMessages clones it under Content, one row a message.
            var row = new GameObject("TextBlock");
            row.transform.SetParent(content.transform, false);
            row.SetActive(false);
            updater.TextBlockPrefab = row.AddComponent<ChatSystemTextElement>();
            // The input sits in the group that SendMessage locks for SendTimer seconds.
            var inputer = new GameObject("Inputer");
            inputer.transform.SetParent(window.transform, false);
            updater.InputerCanvas = inputer.AddComponent<CanvasGroup>();
            var input = new GameObject("Input");
            input.transform.SetParent(inputer.transform, false);
            updater.Input = input.AddComponent<InputField>();

            Add<UI.RightSideIcons>("RightSideIcons").gameObject.AddComponent<ChatWindowButtons>().ChatWindow = window;
        }
    }

    /// <summary>
    /// The chat's buttons as the editor wires them: the chat icon's onClick and the window's close
    /// button call GameObject.SetActive on the window. Standing in for those taps:
    /// `call ChatWindowButtons.Open` and `call ChatWindowButtons.Close`.
    /// </summary>
    public class ChatWindowButtons : MonoBehaviour
    {
        public GameObject ChatWindow;

        public void Open()
        {
            ChatWindow.SetActive(true);
        }

        public void Close()
        {
            ChatWindow.SetActive(false);
        }
    }
}
