// Stand-in for the game's server: accounts (getchar, createchar, adddata), chat and arena.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One hero as the server keeps it.</summary>
    class Account
    {
        public int AccID;
        public string Hash;
        public string SocialID;
        public string Name = string.Empty;
        public string Gender = "Male";
        /// <summary>RecipeClass JSON, as the client sent it.</summary>
        public string Recipe = string.Empty;
        /// <summary>ParametersClass.Parameters from the last adddata; null before the first.</summary>
        public JsonObject Param;
        /// <summary>AchievementsPrefs from the last adddata; null before the first.</summary>
        public JsonObject Achievements;
        public DateTime LastActive;
        /// <summary>The language channel of the last chat request.</summary>
        public string Language = "en";
        public int GuildID;
        /// <summary>Coins given to the guild, in shown coins (hundredths dropped).</summary>
        public int GuildScore;
        public int ArenaWins;
        /// <summary>Season of the last getarena; 0 before the first.</summary>
        public int ArenaSeason;
    }

    class ChatMessage
    {
        public int mID;
        public string Ch;
        public int AccID;
        public string Text;
        public DateTime Time;
    }

    public partial class Server
    {
        const int LeagueCount = 7;
        const int WinsPerLeague = 5;

        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, Account> byHash = new Dictionary<string, Account>();
        readonly Dictionary<string, Account> bySocial = new Dictionary<string, Account>();
        readonly List<ChatMessage> chat = new List<ChatMessage>();
        readonly Random random = new Random();

        Account ByHash(JsonObject q)
        {
            Account a;
            string hash = Str(q, "ServerHashCode");
            return hash != null && byHash.TryGetValue(hash, out a) ? a : null;
        }

        Account ById(int id)
        {
            return id >= 1 && id <= accounts.Count ? accounts[id - 1] : null;
        }

        /// <summary>Links a social id to the account; an id links one account at most.</summary>
        void Link(Account a, string socialId)
        {
            if (string.IsNullOrEmpty(socialId) || socialId == "0" || socialId == a.SocialID) return;
            Account other;
            if (bySocial.TryGetValue(socialId, out other)) other.SocialID = null;
            if (a.SocialID != null) bySocial.Remove(a.SocialID);
            a.SocialID = socialId;
            bySocial[socialId] = a;
        }

        /// <summary>
        /// {Version, BySocialID, SocialID, ServerHashCode} -> the hero, ResponseCode 0; 1 when neither
        /// the social id nor the hash names one. A social id not yet linked gets linked to the hero of
        /// the hash.
        /// </summary>
        string GetChar(JsonObject q)
        {
            Account a = ByHash(q);
            if (Bool(q, "BySocialID"))
            {
                string socialId = Str(q, "SocialID");
                Account linked;
                if (!string.IsNullOrEmpty(socialId) && bySocial.TryGetValue(socialId, out linked))
                {
                    a = linked;
                }
                else if (a != null)
                {
                    Link(a, socialId);
                }
            }
            if (a == null) return Code(1);
            return Json(new JsonObject
            {
                ["ResponseCode"] = 0,
                ["AccID"] = a.AccID,
                ["param"] = a.Param != null ? Json(a.Param) : "{}",
                ["Character_Name"] = a.Name,
                ["Character_Gender"] = a.Gender,
                ["Character_Recipe"] = a.Recipe,
                ["hash"] = a.Hash,
                ["Last_Active"] = Stamp(a.LastActive),
                ["isAchievements"] = 0,
                ["Achievements"] = a.Achievements != null ? Json(a.Achievements) : string.Empty
            });
        }

        /// <summary>
        /// CreatCharacterClass -> {ReturnCode, AccID, Character_Name, Character_Gender,
        /// Character_Recipe, hash}; ReturnCode 1 for a name under 3 characters.
        /// </summary>
        string CreateChar(JsonObject q)
        {
            string name = (Str(q, "Character_Name") ?? string.Empty).Trim();
            if (name.Length < 3) return Json(new JsonObject { ["ReturnCode"] = 1 });
            Account a = new Account
            {
                AccID = accounts.Count + 1,
                Hash = Guid.NewGuid().ToString("N"),
                Name = name,
                Gender = Str(q, "Character_Gender") ?? "Male",
                Recipe = Str(q, "Character_Recipe") ?? string.Empty,
                LastActive = DateTime.UtcNow
            };
            accounts.Add(a);
            byHash[a.Hash] = a;
            if (Bool(q, "GPlayConnect")) Link(a, Str(q, "GPlayID"));
            return Json(new JsonObject
            {
                ["ReturnCode"] = 0,
                ["AccID"] = a.AccID,
                ["Character_Name"] = a.Name,
                ["Character_Gender"] = a.Gender,
                ["Character_Recipe"] = a.Recipe,
                ["hash"] = a.Hash
            });
        }

        /// <summary>
        /// {Version, GPlayID, ServerHashCode, Character_Recipe, param, Achievements}: keeps what it
        /// gets and stamps Last_Active. The client reads no reply.
        /// </summary>
        string AddData(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            JsonObject param = Obj(q, "param");
            if (param != null) a.Param = param;
            JsonObject achievements = Obj(q, "Achievements");
            if (achievements != null) a.Achievements = achievements;
            string recipe = Str(q, "Character_Recipe");
            if (!string.IsNullOrEmpty(recipe)) a.Recipe = recipe;
            Link(a, Str(q, "GPlayID"));
            a.LastActive = DateTime.UtcNow;
            return Code(0);
        }

        /// <summary>ContentShopSendData: a purchase report; only printed.</summary>
        string ContentShop(JsonObject q)
        {
            Account a = ByHash(q);
            Console.WriteLine("  purchase by " + (a != null ? a.Name : "unknown") + ": " + Str(q, "Product") + ", state " + Int(q, "State") +
                ", reward " + Int(q, "Reward") + " x" + Int(q, "RewValue"));
            return Code(a != null ? 0 : 1);
        }

        // Chat

        static string GuildChannel(Account a)
        {
            return a != null && a.GuildID != 0 ? "guild_" + a.GuildID : "none";
        }

        /// <summary>{Version, Channel, Date, ServerHashCode} -> {gCh, Messages[]}.</summary>
        string GetChatMessages(JsonObject q)
        {
            Account a = ByHash(q);
            string channel = Str(q, "Channel");
            if (a != null && !string.IsNullOrEmpty(channel) && channel != "none" && !channel.StartsWith("guild_"))
            {
                a.Language = channel;
            }
            return ChatReply(a, channel, Str(q, "Date"));
        }

        /// <summary>
        /// {Version, Channel, Date, Message, ServerHashCode}: stores the message in the language
        /// channel it names or in the sender's guild channel, then answers as getchatmessages.
        /// </summary>
        string SendChatMessages(JsonObject q)
        {
            Account a = ByHash(q);
            string channel = Str(q, "Channel");
            string text = (Str(q, "Message") ?? string.Empty).Trim();
            bool guild = channel != null && channel.StartsWith("guild_");
            if (a != null && text.Length > 0 && !string.IsNullOrEmpty(channel) && channel != "none" && (!guild || channel == GuildChannel(a)))
            {
                if (text.Length > 300) text = text.Substring(0, 300);
                chat.Add(new ChatMessage { mID = chat.Count + 1, Ch = channel, AccID = a.AccID, Text = text, Time = DateTime.UtcNow });
            }
            return ChatReply(a, channel, Str(q, "Date"));
        }

        /// <summary>
        /// The messages since Date (a minute's overlap: the client drops repeats by mID) of the
        /// account's language channel, its guild channel and the asked channel, the last 100.
        /// </summary>
        string ChatReply(Account a, string channel, string date)
        {
            DateTime since;
            if (!DateTime.TryParseExact(date, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out since)) since = DateTime.MinValue;
            since = since > DateTime.MinValue.AddMinutes(1) ? since.AddMinutes(-1) : DateTime.MinValue;
            HashSet<string> channels = new HashSet<string>();
            if (a != null) channels.Add(a.Language);
            if (GuildChannel(a) != "none") channels.Add(GuildChannel(a));
            if (!string.IsNullOrEmpty(channel) && (!channel.StartsWith("guild_") || channel == GuildChannel(a))) channels.Add(channel);
            JsonArray messages = new JsonArray();
            foreach (ChatMessage m in chat.Where(m => channels.Contains(m.Ch) && m.Time >= since).Reverse().Take(100).Reverse())
            {
                Account author = ById(m.AccID);
                JsonObject recipe = null;
                try
                {
                    recipe = JsonNode.Parse(author.Recipe) as JsonObject;
                }
                catch (JsonException)
                {
                }
                // The worn equipment, else the look's own (a hero with no adddata yet).
                JsonNode equipment = author.Param != null && author.Param["Equipment"] is JsonObject ? author.Param["Equipment"].DeepClone()
                    : recipe != null && recipe["Equipment"] is JsonObject ? recipe["Equipment"].DeepClone() : null;
                messages.Add(new JsonObject
                {
                    ["Ch"] = m.Ch,
                    ["mID"] = m.mID,
                    ["Type"] = 0,
                    ["Name"] = author.Name,
                    ["id"] = author.AccID,
                    ["Message"] = m.Text,
                    ["Recp"] = recipe,
                    ["Eq"] = equipment
                });
            }
            return Json(new JsonObject { ["gCh"] = GuildChannel(a), ["Messages"] = messages });
        }

        // Arena

        int CurrentSeason()
        {
            return 1 + (int)((DateTime.UtcNow - started).TotalSeconds / SeasonSeconds);
        }

        static int LeagueFor(int wins)
        {
            return Math.Min(LeagueCount, 1 + wins / WinsPerLeague);
        }

        static JsonObject RewardFor(int league, int status)
        {
            return new JsonObject
            {
                ["status"] = status,
                ["League"] = league,
                ["Bricks"] = league,
                ["Coins"] = league * 1000,
                ["Emeralds"] = league
            };
        }

        /// <summary>
        /// {ServerHashCode, Wins} -> ArenaClass: the season, the league by wins (one a
        /// WinsPerLeague), the group (the top ten heroes by wins, the asker always in it), the
        /// seconds to the hourly group rotation, the rewards of every league, and once a season has
        /// ended the reward of the league reached (status 1) with NewSeasonStart 1.
        /// </summary>
        string GetArena(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Json(new JsonObject { ["status"] = 1 });
            int season = CurrentSeason();
            int wins = Math.Max(0, Int(q, "Wins"));
            JsonObject rewards = RewardFor(0, 0);
            int newSeason = 0;
            if (a.ArenaSeason != 0 && a.ArenaSeason < season)
            {
                rewards = RewardFor(LeagueFor(Math.Max(wins, a.ArenaWins)), 1);
                newSeason = 1;
                wins = 0;
            }
            a.ArenaWins = wins;
            a.ArenaSeason = season;

            List<Account> group = accounts.OrderByDescending(x => x.ArenaWins).ThenBy(x => x.AccID).Take(10).ToList();
            if (!group.Contains(a))
            {
                group[group.Count - 1] = a;
            }
            JsonArray opponents = new JsonArray();
            foreach (Account x in group)
            {
                opponents.Add(new JsonObject { ["Name"] = x.Name, ["GPlayID"] = x.SocialID ?? "None" });
            }
            JsonArray possible = new JsonArray();
            for (int league = 1; league <= LeagueCount; league++)
            {
                possible.Add(RewardFor(league, 0));
            }
            int elapsed = (int)(DateTime.UtcNow - started).TotalSeconds;
            return Json(new JsonObject
            {
                ["status"] = 0,
                ["Season"] = season,
                ["League"] = LeagueFor(wins),
                ["Wins"] = wins,
                ["Rewards"] = rewards,
                ["PossibleRewards"] = possible,
                ["NewSeasonStart"] = newSeason,
                ["GroupRotationDate"] = RotationSeconds - elapsed % RotationSeconds,
                ["Opponents"] = opponents
            });
        }

        /// <summary>
        /// {ServerHashCode} -> {status, Opponents[Name, Recipe, Params]}: up to three other heroes
        /// at random, with their recipe and parameters as JSON strings; none when no other hero has
        /// a recipe.
        /// </summary>
        string GetArenaOpponent(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Json(new JsonObject { ["status"] = 1 });
            JsonArray opponents = new JsonArray();
            foreach (Account x in accounts.Where(x => x != a && x.Recipe.Length > 0).OrderBy(x => random.Next()).Take(3))
            {
                opponents.Add(new JsonObject
                {
                    ["Name"] = x.Name,
                    ["Recipe"] = x.Recipe,
                    ["Params"] = x.Param != null ? Json(x.Param) : "{}"
                });
            }
            return Json(new JsonObject { ["status"] = 0, ["Opponents"] = opponents });
        }
    }
}
