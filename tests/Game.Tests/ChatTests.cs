using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using AppSettings;
using Characters.Actions;
using ChatSystem;
using ChatSystem.UI;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The town's chat (scene 2) against the server stand-in; the second hero talks through the
    /// server directly.
    /// </summary>
    public class ChatTests
    {
        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// ChatSystemMain keeps its messages and timings in statics, as for one app run.
        /// </summary>
        public ChatTests()
        {
            // xUnit builds a new instance for each test, so this reset runs before every test.
            ChatSystemMain.Messages.Clear();
            ChatSystemMain.MessagesIDs.Clear();
            ChatSystemMain.SendMessagesQuery.Clear();
            ChatSystemMain.UnreadMessages = 0;
            // A send time far in the past means the first message is not held back by the 5 second
            // send gap.
            SetStatic("LastSendRequest", DateTime.MinValue);
            // With FirstLoad set, the next reply counts as the history load, which Town waits for.
            SetStatic("FirstLoad", true);
            AllowPoll();
            ChatSystemUpdater.GuildChannel = "none";
            ChatSystemUpdater.ChannelSwitcher = ChatSystemUpdater.ChannelSwitchEnum.Global;
            RightSideIcons.SetChatMessages(0);
        }

        static void SetStatic(string name, object value)
        {
            // GetField returns null for a wrong name, so a mistyped or renamed field fails here
            // with a NullReferenceException.
            typeof(ChatSystemMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        /// <summary>
        /// Lifts GetMessages' 15 seconds between requests (real time), as if they had passed.
        /// </summary>
        static void AllowPoll()
        {
            SetStatic("LastGetRequest", DateTime.MinValue);
        }

        static string Post(GameRun run, string endpoint, string json)
        {
            // PostAsync does not throw on an error status, so the body comes back whatever the
            // status; .Result blocks until the reply arrives.
            var reply = Http.PostAsync(run.Url + endpoint, new StringContent(json, Encoding.UTF8, "application/json")).Result;
            return reply.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// A second player's hero, made on the server; returns its hash.
        /// </summary>
        static string OtherHero(GameRun run, string name)
        {
            // The JSON is built by hand, so the name must hold no quote or backslash;
            // Character_Recipe is a JSON string inside the JSON, hence its escaped quotes.
            string reply = Post(run, "createchar", "{\"Version\":\"" + Application.version + "\",\"Character_Name\":\"" + name +
                "\",\"Character_Gender\":\"Male\",\"Character_Recipe\":\"{\\\"Gender\\\":0,\\\"SkinType\\\":2,\\\"Hairs\\\":1,\\\"Equipment\\\":{\\\"Weapon\\\":5}}\"}");
            // Takes the text after "hash":" up to the next quote, e.g. {"hash":"ab12"} gives ab12;
            // a reply without a hash throws IndexOutOfRangeException here.
            return reply.Split("\"hash\":\"")[1].Split('"')[0];
        }

        static string Say(GameRun run, string hash, string channel, string text)
        {
            // The raw reply is returned so a test can check which messages the server sent back to
            // that sender.
            return Post(run, "sendchatmessages", "{\"ServerHashCode\":\"" + hash + "\",\"Channel\":\"" + channel + "\",\"Message\":\"" + text + "\"}");
        }

        /// <summary>
        /// A new hero enters the town; the checker's first poll (about 5 s in) loads the history,
        /// with what happened first on the server.
        /// </summary>
        static GameRun Town(Action<GameRun> first = null)
        {
            var run = new GameRun();
            run.NewHeroInTown("Hero");
            // Runs after the hero is in town but before the first poll, so whatever it posts
            // becomes part of the loaded history.
            first?.Invoke(run);
            Assert.True(run.RunUntil(() => !(bool)GetStatic("FirstLoad"), 15f));
            return run;
        }

        static object GetStatic(string name)
        {
            return typeof(ChatSystemMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// What the checker does every 15 s or more: asks for the messages; returns with the reply.
        /// </summary>
        static void Poll(GameRun run)
        {
            // Backdating the last request by 15 seconds makes GetMessages' interval check pass at
            // once.
            SetStatic("LastGetRequest", DateTime.UtcNow.AddSeconds(-15));
            ChatSystemMain.GetMessages(TranslationEngine.Instance.Language);
            // The reply moves the next allowed request a second past its arrival.
            Assert.True(run.RunUntil(() => (DateTime)GetStatic("LastGetRequest") > DateTime.UtcNow));
        }

        static void Open()
        {
            UnityEngine.Object.FindObjectOfType<Player.ChatWindowButtons>().Open();
            // One short frame lets the window's components update before rows are read.
            EngineHost.Frame(0.02f);
        }

        static string[] Rows()
        {
            // Only active rows count, so row objects hidden by the UI are left out of the row
            // count.
            return ChatSystemMain.UI.LoadedTextElements.Where(r => r.gameObject.activeSelf).Select(r => r.TextField.text).ToArray();
        }

        static void Send(GameRun run, string text)
        {
            ChatSystemMain.UI.Input.text = text;
            ChatSystemMain.UI.SendMessage();
            // Waits for any row by Hero, so it only proves the send if no Hero row was shown
            // before.
            Assert.True(run.RunUntil(() => Rows().Any(r => r.Contains("Hero</color>"))));
        }

        [Fact]
        public void ReadListsMessagesAndCountsUnreadWhileClosed()
        {
            // On a phone set to Thai (its calendar counts 543 years more), the times asked for are
            // the server's.
            string ann = null;
            GameRun.InCulture("th-TH", () =>
            {
                using (var run = Town(r => { ann = OtherHero(r, "Ann"); Say(r, ann, "en", "first"); }))
                {
                    var icons = UnityEngine.Object.FindObjectOfType<RightSideIcons>();
                    // Ann's first message came with the history load, which adds nothing to the
                    // unread count.
                    Assert.False(icons.ChatBadge.activeSelf);
                    Say(run, ann, "en", "second");
                    Say(run, ann, "en", "third");
                    Poll(run);
                    // Two messages arrived after the history load, second and third, so the badge
                    // shows 2.
                    Assert.Equal("2", icons.ChatBadgeText.text);

                    Open();
                    // Opening the window hides the badge.
                    Assert.False(icons.ChatBadge.activeSelf);
                    Assert.Equal(new[] { "<color=#4169E1>Ann</color>: first", "<color=#4169E1>Ann</color>: second", "<color=#4169E1>Ann</color>: third" }, Rows());
                }
            });
        }

        [Fact]
        public void SendStripsTagsAndLocksTheInput()
        {
            using (var run = Town())
            {
                Open();
                ChatSystemMain.UI.Input.text = "<b>Hello</b> town";
                ChatSystemMain.UI.SendMessage();
                // The input is cleared as soon as the message is sent.
                Assert.Equal(string.Empty, ChatSystemMain.UI.Input.text);
                EngineHost.RunFor(4.9f);
                // The input stays locked for about 5 seconds: still locked at 4.9 s, open again at
                // 5.1 s.
                Assert.False(ChatSystemMain.UI.InputerCanvas.interactable);
                EngineHost.RunFor(0.2f);
                Assert.True(ChatSystemMain.UI.InputerCanvas.interactable);
                Assert.True(run.RunUntil(() => Rows().Length == 1));
                // The bold tags are stripped before the text is sent, leaving the plain words.
                Assert.Equal("<color=#4169E1>Hero</color>: Hello town", Rows().Single());

                // A second message within 5 seconds of the first waits in the queue; once they
                // have passed, the checker's next round (every 10 s) sends it.
                ChatSystemMain.UI.Input.text = "again";
                ChatSystemMain.UI.SendMessage();
                Assert.Single(ChatSystemMain.SendMessagesQuery);
                // Six seconds back puts the last send outside the 5 second gap; the 10.5 s run
                // covers one 10 s checker round.
                SetStatic("LastSendRequest", DateTime.UtcNow.AddSeconds(-6));
                EngineHost.RunFor(10.5f);
                Assert.Empty(ChatSystemMain.SendMessagesQuery);
                Assert.True(run.RunUntil(() => Rows().Length == 2));
                Assert.Equal("<color=#4169E1>Hero</color>: again", Rows()[1]);
            }
        }

        [Fact]
        public void GuildTabWithNoGuildSendsToTheLanguageChannel()
        {
            using (var run = Town())
            {
                Open();
                // The tab is left on Guild (a static) after the player's guild is gone.
                ChatSystemUpdater.ChannelSwitcher = ChatSystemUpdater.ChannelSwitchEnum.Guild;
                Send(run, "still here");
                // With no guild the message still goes out and shows in the language channel's
                // rows.
                Assert.Equal("<color=#4169E1>Hero</color>: still here", Rows().Single());
            }
        }

        [Fact]
        public void BadWordsAreReplacedBeforeSending()
        {
            using (var run = Town())
            {
                Open();
                Send(run, "What the SHIT");
                // The word is replaced by <3 on the device before the message leaves it.
                Assert.Equal("<color=#4169E1>Hero</color>: What the <3", Rows().Single());
            }
        }

        [Fact]
        public void MessagesSentAgainAreKeptOnceByID()
        {
            using (var run = Town(r => Say(r, OtherHero(r, "Ann"), "en", "one")))
            {
                Open();
                // The reply to a send repeats what came since the last request, "one" included.
                Send(run, "two");
                Poll(run);
                // Ann's message has id 1 and Hero's id 2; both arrive twice, once with the send's
                // reply and once with the poll, and the id list keeps each only once.
                Assert.Equal(new[] { 1, 2 }, ChatSystemMain.MessagesIDs["en"]);
                Assert.Equal(2, Rows().Length);
            }
        }

        [Fact]
        public void GuildMembersSwitchToTheGuildChannel()
        {
            string ann = null;
            using (var run = Town(r =>
            {
                ann = OtherHero(r, "Ann");
                Say(r, ann, "en", "for everyone");
                // The guild is made with the player's own hash, so Hero is its member; on load the
                // channel becomes guild_1.
                Post(r, "guildcreate", "{\"ServerHashCode\":\"" + PlayerPrefsLoader.GetString("ServerHashCode") + "\",\"name\":\"Talkers\",\"desc\":\"\"}");
            }))
            {
                Open();
                Assert.Equal("guild_1", ChatSystemUpdater.GuildChannel);
                Assert.True(ChatSystemMain.UI.ChannelsToggle.activeSelf);

                ChatSystemMain.UI.SwitchChannel();
                Assert.True(ChatSystemMain.UI.RightToggle.activeSelf);
                // The guild channel starts empty, because Ann's message went to the en channel.
                Assert.Empty(Rows());
                Send(run, "guild only");
                Assert.Equal("<color=#4169E1>Hero</color>: guild only", Rows().Single());
                // Not for players outside the guild.
                Assert.DoesNotContain("guild only", Say(run, ann, "guild_1", "let me in"));

                ChatSystemMain.UI.SwitchChannel();
                // Back on the language channel only Ann's message shows; the guild message stays
                // in its own channel.
                Assert.Equal("<color=#4169E1>Ann</color>: for everyone", Rows().Single());
            }
        }

        [Fact]
        public void MentionPutsTheAuthorIntoTheInput()
        {
            using (var run = Town(r => Say(r, OtherHero(r, "Ann"), "en", "@Hero#1 welcome")))
            {
                Open();
                // The mention @Hero#1 is shown coloured, without its #1.
                Assert.Equal("<color=#4169E1>Ann</color>: <color=#1E90FF>@Hero</color> welcome", Rows().Single());
                var row = ChatSystemMain.UI.LoadedTextElements[0];
                row.MentionAuthor();
                // Ann was made after Hero, so her id is 2; MentionAuthor appends "@Ann#2 " to the
                // input.
                Assert.Equal("@Ann#2 ", ChatSystemMain.UI.Input.text);
                ChatSystemMain.UI.Input.text += "hi";
                row.MentionAuthor();
                // A second mention is appended after the text already typed, not put in its place.
                Assert.Equal("@Ann#2 hi @Ann#2 ", ChatSystemMain.UI.Input.text);
            }
        }

        [Fact]
        public void AnotherHerosMessageWalksTheirHeroAcross()
        {
            string ann = null;
            using (var run = Town(r => Say(r, ann = OtherHero(r, "Ann"), "en", "hello")))
            {
                // Single demands exactly one figure in the ChatWalking state.
                var walker = UnityEngine.Object.FindObjectsOfType<PlayerCharacterUpdater>()
                    .Single(p => p.CurrentCharacterState == PlayerCharacterUpdater.CharacterState.ChatWalking);
                Assert.Equal("hello", walker.SpeechBubble.MessageText.text);
                Assert.Same(walker.CharTopInfo.transform, walker.SpeechBubble.Trans.parent);
                float start = walker.transform.position.x;
                // The walker starts 10 units from the centre, on either side.
                Assert.Equal(10f, Math.Abs(start));
                EngineHost.RunFor(14f);
                Assert.False(walker.gameObject.activeSelf);
                // After 14 seconds it has crossed to the other side, more than 8 units out, and is
                // hidden.
                Assert.True(Math.Abs(walker.transform.position.x) > 8f && Math.Sign(walker.transform.position.x) != Math.Sign(start));

                // Ann's next message walks the same figure across again.
                Say(run, ann, "en", "again");
                Poll(run);
                // The same object is made active again; no new figure is created.
                Assert.True(walker.gameObject.activeSelf);
                Assert.Equal("again", walker.SpeechBubble.MessageText.text);
            }
        }
    }
}
