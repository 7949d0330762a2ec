/*
 * Drives the chat panel. Every LoadTimer seconds it rebuilds a pool of text rows from
 * ChatSystemMain.Messages for the active channel, and after each send it locks the input for
 * SendTimer seconds. The channel is the player's language, unless the static ChannelSwitcher is
 * Guild and a guild channel is set. Awake registers the panel as ChatSystemMain.UI. A static
 * ActiveFrame flag, cleared every LateUpdate, lets SendMessage run at most once per frame, and
 * rows are hidden and reused rather than destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChatSystem.UI
{
    public class ChatSystemUpdater : MonoBehaviour
    {
        public ChatSystemTextElement TextBlockPrefab;
        public InputField Input;
        public CanvasGroup InputerCanvas;

        public GameObject ChannelsToggle;
        public GameObject RightToggle;
        public GameObject LeftToggle;

        /// <summary>
        /// Language channel key; the literal "none" marks it unset, and LoadMessages then replaces
        /// it with the current language.
        /// </summary>
        [HideInInspector]
        public string CurrentChannel = "none";

        /// <summary>
        /// Static, so it is shared by every panel and kept when the panel is recreated; "none"
        /// means no guild channel, which hides ChannelsToggle and keeps reads on the language
        /// channel.
        /// </summary>
        [HideInInspector]
        public static string GuildChannel = "none";

        /// <summary>
        /// Seconds the input stays locked after a send, and seconds between automatic reloads.
        /// </summary>
        public float SendTimer = 5f;
        public float LoadTimer = 5f;

        public enum ChannelSwitchEnum
        {
            Global,
            Guild
        }

        /// <summary>
        /// Static, so the chosen tab survives the panel being recreated; Start reapplies it to the
        /// arrow toggles.
        /// </summary>
        public static ChannelSwitchEnum ChannelSwitcher;
        /// <summary>
        /// Set by SendMessage and cleared in LateUpdate, so a second send in the same frame returns
        /// early.
        /// </summary>
        private static bool ActiveFrame;

        /// <summary>
        /// Row pool: row i shows message i of the current channel, and rows beyond the message
        /// count are hidden until a later load needs them.
        /// </summary>
        public List<ChatSystemTextElement> LoadedTextElements = new List<ChatSystemTextElement>();

        /// <summary>
        /// Both countdowns start at 0, so the first Update unlocks the input and loads messages at
        /// once.
        /// </summary>
        private float _SendTimer;
        private float _LoadTimer;

        void Awake()
        {
            ChatSystemMain.UI = this;

            CurrentChannel = TranslationEngine.Instance.Language;
        }

        // Start is called before the first frame update
        void Start()
        {
            if (ChannelSwitcher == ChannelSwitchEnum.Global)
            {
                RightToggle.SetActive(false);
                LeftToggle.SetActive(true);
            }
            if (ChannelSwitcher == ChannelSwitchEnum.Guild)
            {
                RightToggle.SetActive(true);
                LeftToggle.SetActive(false);
            }
        }

        private void LateUpdate()
        {
            ActiveFrame = false;
        }

        private void OnDisable()
        {
            ActiveFrame = false;
        }

        private void OnEnable()
        {
            // Opening the panel counts all messages as read and clears the chat badge on the side
            // icons.
            ChatSystemMain.UnreadMessages = 0;
            global::UI.RightSideIcons.SetChatMessages(0);
        }

        // Update is called once per frame
        void Update()
        {
            // The timers keep falling below zero; only the sign matters until a send or a load
            // resets them.
            _SendTimer -= Time.deltaTime;
            _LoadTimer -= Time.deltaTime;

            // The input is interactable only once SendTimer seconds have passed since the last
            // send; with SendTimer 5, a send at t=10 keeps the input locked until about t=15.
            if (_SendTimer <= 0)
            {
                if (!InputerCanvas.interactable)
                {
                    InputerCanvas.interactable = true;
                }
            }
            else
            {
                if (InputerCanvas.interactable)
                {
                    InputerCanvas.interactable = false;
                }
            }

            // LoadMessages resets _LoadTimer itself, so this fires once per LoadTimer interval.
            if (_LoadTimer <= 0)
            {
                LoadMessages();
            }

        }

        public void LoadMessages()
        {
            if (CurrentChannel == "none")
            {
                CurrentChannel = TranslationEngine.Instance.Language;
            }

            if (GuildChannel != "none")
            {
                if (!ChannelsToggle.activeSelf)
                {
                    ChannelsToggle.SetActive(true);
                }
            }
            else
            {
                if (ChannelsToggle.activeSelf)
                {
                    ChannelsToggle.SetActive(false);
                }
            }

            // Guild reads fall back to the language channel while no guild channel is set.
            var currentChannel = CurrentChannel;
            if (ChannelSwitcher == ChannelSwitchEnum.Guild && GuildChannel != "none")
            {
                currentChannel = GuildChannel;
            }

            // An unknown channel key or an empty message list hides every row.
            if (ChatSystemMain.Messages.ContainsKey(currentChannel))
            {

                if (ChatSystemMain.Messages[currentChannel].Count > 0)
                {
                    for (int i = 0; i < ChatSystemMain.Messages[currentChannel].Count; i++)
                    {
                        ChatSystemTextElement UIElement = null;
                        // Example: with 5 pooled rows and 6 messages, rows 0 to 4 are reused and
                        // one row is cloned for index 5; with 3 messages, rows 3 and 4 are hidden
                        // after the loop.
                        if (LoadedTextElements.Count < i + 1)
                        {
                            // Clones the template row under the same parent, then resets the scale
                            // to one after re-parenting so the clone keeps its normal size.
                            GameObject NewTextElement = Instantiate(TextBlockPrefab.gameObject, TextBlockPrefab.transform.position, TextBlockPrefab.transform.rotation);
                            NewTextElement.transform.parent = TextBlockPrefab.transform.parent;
                            NewTextElement.transform.localScale = Vector3.one;
                            UIElement = NewTextElement.GetComponent<ChatSystemTextElement>();

                            LoadedTextElements.Add(UIElement);

                            NewTextElement.SetActive(true);
                        }
                        else
                        {
                            UIElement = LoadedTextElements[i];
                            UIElement.gameObject.SetActive(true);
                        }

                        UIElement.AutorName = ChatSystemMain.Messages[currentChannel][i].Name;
                        UIElement.AutorID = ChatSystemMain.Messages[currentChannel][i].id;

                        // Type 0 and Type 1 messages get different name colours; the message text,
                        // passed through MentionCleaner, is then appended after the name prefix.
                        if (ChatSystemMain.Messages[currentChannel][i].Type == 0)
                        {
                            UIElement.TextField.text = "<color=#4169E1>" + ChatSystemMain.Messages[currentChannel][i].Name + "</color>: ";
                        }
                        else if (ChatSystemMain.Messages[currentChannel][i].Type == 1)
                        {
                            UIElement.TextField.text = "<color=#ae0001>" + ChatSystemMain.Messages[currentChannel][i].Name + "</color>: ";
                        }

                        UIElement.TextField.text += ChatSystemMain.MentionCleaner(ChatSystemMain.Messages[currentChannel][i].Message);
                    }

                    if (ChatSystemMain.Messages[currentChannel].Count < LoadedTextElements.Count)
                    {
                        for (int i = ChatSystemMain.Messages[currentChannel].Count; i < LoadedTextElements.Count; i++)
                        {
                            LoadedTextElements[i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < LoadedTextElements.Count; i++)
                    {
                        LoadedTextElements[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < LoadedTextElements.Count; i++)
                {
                    LoadedTextElements[i].gameObject.SetActive(false);
                }
            }

            // Restarts the reload countdown, including after a manual call from SwitchChannel.
            _LoadTimer = LoadTimer;
        }

        public void SendMessage()
        {
            if (ActiveFrame)
            {
                return;
            }
            ActiveFrame = true;

            // Sends to GuildChannel when the Guild tab is active and a guild channel is set, as the
            // messages are read, and to the language channel otherwise.
            var currentChannel = CurrentChannel;
            if (ChannelSwitcher == ChannelSwitchEnum.Guild && GuildChannel != "none")
            {
                currentChannel = GuildChannel;
            }

            ChatSystemMain.SendMessage(currentChannel, Input.text);
            // Clears both the field value and its rendered text component, then starts the send
            // lockout that Update enforces.
            Input.text = string.Empty;
            Input.textComponent.text = string.Empty;
            _SendTimer = SendTimer;
        }

        /// <summary>
        /// Flips between Global and Guild, swaps which arrow toggle is visible, and reloads at once
        /// instead of waiting for the timer.
        /// </summary>
        public void SwitchChannel()
        {
            if (ChannelSwitcher == ChannelSwitchEnum.Global)
            {
                ChannelSwitcher = ChannelSwitchEnum.Guild;
                RightToggle.SetActive(true);
                LeftToggle.SetActive(false);
            }
            else if (ChannelSwitcher == ChannelSwitchEnum.Guild)
            {
                ChannelSwitcher = ChannelSwitchEnum.Global;
                RightToggle.SetActive(false);
                LeftToggle.SetActive(true);
            }

            LoadMessages();
        }
    }
}
