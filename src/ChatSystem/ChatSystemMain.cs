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
        /// The request's channel is taken from TranslationEngine's current language.
        /// </summary>
        public static void GetMessages(string Channel)
        {
            double ElapsedSeconds = DateTime.UtcNow.Subtract(LastGetRequest).TotalSeconds;

            if (ElapsedSeconds >= 15)
            {
                ChatSystemGetMessageRequest GetRequest = new ChatSystemGetMessageRequest
                {
                    Version = Application.version,
                    ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode"),
                    Channel = TranslationEngine.Instance.Language,
                    Date = LastGetRequest.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture)
                };

                // Stamped before the request goes out, so calls in the next 15 seconds are skipped
                // even while the reply is still pending.
                LastGetRequest = DateTime.UtcNow;
                Request.Instance.Json("getchatmessages", JsonUtility.ToJson(GetRequest), GetMessageResponse);
            }
        }

        public static void GetMessageResponse(string s)
        {
            // An "error" reply skips parsing and counting, but still refreshes the UI and the
            // fetch timing below.
            if (s != "error")
            {
                ChatSystemGetMessageResponse Response = JsonUtility.FromJson<ChatSystemGetMessageResponse>(s);
                ChatSystemUpdater.GuildChannel = Response.gCh;

                int NewMessages = 0;

                for (int i = 0; i < Response.Messages.Count; i++)
                {
                    if (!Messages.ContainsKey(Response.Messages[i].Ch))
                    {
                        Messages.Add(Response.Messages[i].Ch, new List<ChatSystemGetMessageResponse.MessageClass>());
                    }

                    if (!MessagesIDs.ContainsKey(Response.Messages[i].Ch))
                    {
                        MessagesIDs.Add(Response.Messages[i].Ch, new List<int>());
                    }

                    // Messages are appended in reply order, and each channel is created the first
                    // time its Ch value appears. A repeated mID within a channel is ignored and
                    // not counted.
                    if (!MessagesIDs[Response.Messages[i].Ch].Contains(Response.Messages[i].mID))
                    {
                        Messages[Response.Messages[i].Ch].Add(Response.Messages[i]);
                        MessagesIDs[Response.Messages[i].Ch].Add(Response.Messages[i].mID);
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
                    ChatSystemGetMessageResponse.MessageClass NewMessage = Response.Messages[Response.Messages.Count - 1];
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
            ChatSystemSendMessage SendRequest = new ChatSystemSendMessage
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

            SendRequest.Channel = Channel;
            SendRequest.Message = Message;

            DateTime Now = DateTime.UtcNow;
            TimeSpan SinceLastSend = Now.Subtract(LastSendRequest);
            // Sending also moves the fetch timing forward, which postpones the next poll by 15
            // seconds; the request's Date was taken before this update.
            LastGetRequest = DateTime.UtcNow;

            // Sends at once when more than 5 seconds have passed since LastSendRequest, which then
            // starts over. Otherwise the message is queued for ChatSystemChecker's send loop, which
            // passes it through this method again.
            if (SinceLastSend.TotalSeconds > 5)
            {
                LastSendRequest = Now;
                Request.Instance.Json("sendchatmessages", JsonUtility.ToJson(SendRequest), GetMessageResponse);
                return;
            }

            SendMessagesQuery.Add(SendRequest);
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
                int AtIndex = Text.IndexOf("@");
                string BeforeMention = Text.Substring(0, AtIndex);
                string AfterAt = Text.Substring(AtIndex + 1);

                if (AfterAt.Contains("#"))
                {
                    int HashIndex = AfterAt.IndexOf("#");
                    string MentionedName = AfterAt.Substring(0, HashIndex);
                    string AfterHash = AfterAt.Substring(HashIndex + 1);
                    // The id runs up to the first space; with none after it, nothing follows the
                    // colored name.
                    int SpaceIndex = AfterHash.IndexOf(" ");
                    string AfterMention = SpaceIndex < 0 ? string.Empty : AfterHash.Substring(SpaceIndex + 1);
                    return BeforeMention + "<color=#808080>@" + MentionedName + "</color> " + AfterMention;
                }

                return Text;
            }

            return Text;
        }
    }
}
