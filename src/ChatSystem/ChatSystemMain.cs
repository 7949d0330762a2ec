/*
 * Holds the client-side chat state and its server calls. GetMessages sends a fetch request at most
 * once per 15 seconds. GetMessageResponse merges the reply into per-channel message lists,
 * skipping repeated message ids, updates the unread badge, may spawn a walking figure for the
 * newest message and refreshes the UI. SendMessage filters and strips a message, then either posts
 * it at once or puts it on SendMessagesQuery, which ChatSystemChecker drains. MentionCleaner turns
 * @name#id mentions into colored rich text for display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using AppSettings;
using Characters;
using ChatSystem.Classes;
using ChatSystem.UI;
using HelpersScript;
using Server;
using UnityEngine;

namespace ChatSystem
{
    public class ChatSystemMain
    {
        /// <summary>
        /// Set by the chat window; while it is null or inactive, new messages count as unread.
        /// </summary>
        public static ChatSystemUpdater UI = null;
        public static Dictionary<string, List<ChatSystemGetMessageResponse.MessageClass>> Messages = new Dictionary<string, List<ChatSystemGetMessageResponse.MessageClass>>();
        /// <summary>
        /// Ids already stored per channel, used to skip messages the server sends again.
        /// </summary>
        public static Dictionary<string, List<int>> MessagesIDs = new Dictionary<string, List<int>>();

        /// <summary>
        /// LastGetRequest both limits how often fetches go out and is sent as the Date of each
        /// request; SendMessage and GetMessageResponse also move it forward.
        /// </summary>
        private static DateTime LastGetRequest = DateTime.MinValue;
        private static DateTime LastSendRequest = DateTime.MinValue;

        public static List<ChatSystemSendMessage> SendMessagesQuery = new List<ChatSystemSendMessage>();

        public static int UnreadMessages = 0;

        /// <summary>
        /// True until the first successful reply, which loads history without counting it as
        /// unread.
        /// </summary>
        private static bool FirstLoad = true;

        /// <summary>
        /// The elapsed time is measured in seconds, whatever the variable's name says. The
        /// request's channel is taken from TranslationEngine's current language.
        /// </summary>
        public static void GetMessages(string Channel)
        {
            double Miliseconds = DateTime.UtcNow.Subtract(LastGetRequest).TotalSeconds;

            if (Miliseconds >= 15)
            {
                ChatSystemGetMessageRequest Csmr = new ChatSystemGetMessageRequest
                {
                    Version = Application.version,
                    ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode"),
                    Channel = TranslationEngine.Instance.Language,
                    Date = LastGetRequest.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture)
                };

                // Stamped before the request goes out, so calls in the next 15 seconds are skipped
                // even while the reply is still pending.
                LastGetRequest = DateTime.UtcNow;
                Request.Instance.Json("getchatmessages", JsonUtility.ToJson(Csmr), GetMessageResponse);
            }
        }

        public static void GetMessageResponse(string s)
        {
            // An "error" reply skips parsing and counting, but still refreshes the UI and the
            // fetch timing below.
            if (s != "error")
            {
                ChatSystemGetMessageResponse CSGMR = JsonUtility.FromJson<ChatSystemGetMessageResponse>(s);
                ChatSystemUpdater.GuildChannel = CSGMR.gCh;

                int NewMessages = 0;

                for (int i = 0; i < CSGMR.Messages.Count; i++)
                {
                    if (!Messages.ContainsKey(CSGMR.Messages[i].Ch))
                    {
                        Messages.Add(CSGMR.Messages[i].Ch, new List<ChatSystemGetMessageResponse.MessageClass>());
                    }

                    if (!MessagesIDs.ContainsKey(CSGMR.Messages[i].Ch))
                    {
                        MessagesIDs.Add(CSGMR.Messages[i].Ch, new List<int>());
                    }

                    // Messages are appended in reply order, and each channel is created the first
                    // time its Ch value appears. A repeated mID within a channel is ignored and
                    // not counted.
                    if (!MessagesIDs[CSGMR.Messages[i].Ch].Contains(CSGMR.Messages[i].mID))
                    {
                        Messages[CSGMR.Messages[i].Ch].Add(CSGMR.Messages[i]);
                        MessagesIDs[CSGMR.Messages[i].Ch].Add(CSGMR.Messages[i].mID);
                        NewMessages += 1;
                    }
                }

                // While the window is open, unread resets to 0. While it is closed, new messages
                // add up, e.g. 2 new and then 3 new gives a badge of 5. The first reply always
                // sets 0.
                if (!FirstLoad)
                {
                    if (UI != null && UI.gameObject.activeSelf)
                    {
                        UnreadMessages = 0;
                        global::UI.RightSideIcons.SetChatMessages(UnreadMessages);
                    }
                    else
                    {
                        UnreadMessages += NewMessages;
                        global::UI.RightSideIcons.SetChatMessages(UnreadMessages);
                    }
                }
                else
                {
                    UnreadMessages = 0;
                    global::UI.RightSideIcons.SetChatMessages(UnreadMessages);
                }

                if (ChatSystemChecker.Instance != null && NewMessages > 0)
                {
                    // Only the last message of the reply can spawn a figure. It must come from
                    // another account and carry a recipe and equipment with non-zero skin and
                    // hair.
                    ChatSystemGetMessageResponse.MessageClass NewMessage = CSGMR.Messages[CSGMR.Messages.Count - 1];
                    if (NewMessage.id != CharactersStorage.Instance.PlayerCharParams.AccID && NewMessage.Recp != null && NewMessage.Eq != null && NewMessage.Recp.SkinType != 0 && NewMessage.Recp.Hairs != 0)
                    {
                        ChatSystemChecker.Instance.AddChatCharacterModel(NewMessage.Recp, NewMessage.Eq, NewMessage.Message);
                    }
                }

                FirstLoad = false;
            }

            if (UI != null)
            {
                UI.LoadMessages();
            }

            // Pushes the next allowed fetch to 16 seconds after this reply, since GetMessages
            // waits 15 seconds from LastGetRequest.
            LastGetRequest = DateTime.UtcNow.AddSeconds(1);
        }

        /// <summary>
        /// Text left empty once filtered is dropped. The server's reply to a send is handled by
        /// GetMessageResponse, so it is merged like fetched messages.
        /// </summary>
        public static void SendMessage(string Channel, string Message)
        {
            ChatSystemSendMessage Csm = new ChatSystemSendMessage
            {
                Version = Application.version,
                ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode"),
                Date = LastGetRequest.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture)
            };

            // Bad words are filtered first. Then anything shaped like a tag, such as <b> or
            // <color=red>, is removed up to the first following '>', so the message can't carry
            // rich-text formatting.
            Message = BadwordsFilter.FilterWords(Message);
            Message = Regex.Replace(Message, "<.*?>", string.Empty);
            if (Message.Length == 0)
            {
                return;
            }

            Csm.Channel = Channel;
            Csm.Message = Message;

            DateTime Time = DateTime.UtcNow;
            TimeSpan TimeOffset = Time.Subtract(LastSendRequest);
            // Sending also moves the fetch timing forward, which postpones the next poll by 15
            // seconds; the request's Date was taken before this update.
            LastGetRequest = DateTime.UtcNow;

            // Sends at once when more than 5 seconds have passed since LastSendRequest, which then
            // starts over. Otherwise the message is queued for ChatSystemChecker's send loop, which
            // passes it through this method again.
            if (TimeOffset.TotalSeconds > 5)
            {
                LastSendRequest = Time;
                Request.Instance.Json("sendchatmessages", JsonUtility.ToJson(Csm), GetMessageResponse);
                return;
            }

            SendMessagesQuery.Add(Csm);
        }


        public static string MentionCleaner(string Text)
        {
            if (Text.Contains("@" + CharactersStorage.Instance.PlayerCharParams.Name + "#" + CharactersStorage.Instance.PlayerCharParams.AccID))
            {
                Text = Text.Replace("@" + CharactersStorage.Instance.PlayerCharParams.Name + "#" + CharactersStorage.Instance.PlayerCharParams.AccID, "<color=#1E90FF>@" + CharactersStorage.Instance.PlayerCharParams.Name + "</color>");
                return Text;
            }

            if (Text.Contains("@"))
            {
                int Lol1 = Text.IndexOf("@");
                string Lol2 = Text.Substring(0, Lol1);
                string Lol3 = Text.Substring(Lol1 + 1);

                if (Lol3.Contains("#"))
                {
                    int Lol4 = Lol3.IndexOf("#");
                    string Lol5 = Lol3.Substring(0, Lol4);
                    string Lol6 = Lol3.Substring(Lol4 + 1);
                    // The id runs up to the first space; with none after it, nothing follows the
                    // colored name.
                    int Lol7 = Lol6.IndexOf(" ");
                    string Lol9 = Lol7 < 0 ? string.Empty : Lol6.Substring(Lol7 + 1);
                    string Lol10 = Lol2 + "<color=#808080>@" + Lol5 + "</color> " + Lol9;
                    return Lol10;
                }

                return Text;
            }

            return Text;
        }
    }
}
