// Stand-in for the game's server: guilds (every guild endpoint of GuildsSystemMain).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    class Guild
    {
        public int ID;
        public string Name;
        public string Desc = string.Empty;
        /// <summary>GuildLogoRecipe {fs, bs, fc, bc} as the client sent it.</summary>
        public JsonObject Logo;
        public int Level = 1;
        /// <summary>Treasury toward the next level, in hundredths of a shown coin.</summary>
        public int Coins;
        /// <summary>0: anyone joins; 1: by request, accepted by the leader.</summary>
        public int Joining;
        public int LeaderID;
        /// <summary>Member account ids in joining order.</summary>
        public List<int> Members = new List<int>();
        public List<int> Requests = new List<int>();
        /// <summary>Kick votes: member id -> ids of the members who voted.</summary>
        public Dictionary<int, HashSet<int>> KickVotes = new Dictionary<int, HashSet<int>>();
    }

    /// <summary>
    /// ResponseCode values: 0 ok (in a guild, for CurrentGuildInfo), 1 unknown hash, 2 not allowed
    /// (not the leader, or already in a guild), 3 no guild (CurrentGuildInfo) or not in one, 4 no
    /// such guild or request, 5 refresh the member list (after an expel), 6 guild full or bad coin
    /// amount, 7 name under 3 characters, 8 name taken.
    /// </summary>
    public partial class Server
    {
        const int PageSize = 10;

        readonly Dictionary<int, Guild> guilds = new Dictionary<int, Guild>();
        int nextGuildId = 1;

        Guild GuildOf(Account a)
        {
            Guild g;
            return a != null && guilds.TryGetValue(a.GuildID, out g) ? g : null;
        }

        int Score(Guild g)
        {
            return g.Members.Sum(id => ById(id).GuildScore);
        }

        static int NextCoins(Guild g)
        {
            return g.Level * 10000;
        }

        static JsonObject DefaultLogo()
        {
            JsonObject white = new JsonObject { ["r"] = 1, ["g"] = 1, ["b"] = 1, ["a"] = 1 };
            return new JsonObject { ["fs"] = 0, ["bs"] = 0, ["fc"] = white.DeepClone(), ["bc"] = white };
        }

        /// <summary>CurrentGuildInfo of the account: ResponseCode 0 in a guild, 3 without.</summary>
        string GuildInfo(Account a)
        {
            Guild g = GuildOf(a);
            if (g == null) return Json(new JsonObject { ["ResponseCode"] = 3, ["Settings"] = false, ["Joining"] = 0 });
            return Json(new JsonObject
            {
                ["ResponseCode"] = 0,
                ["GuildName"] = g.Name,
                ["Desc"] = g.Desc,
                ["GuildLevel"] = g.Level,
                ["GuildMembers"] = g.Members.Count,
                ["GuildScore"] = Score(g),
                ["GuildCoins"] = g.Coins,
                ["GuildLogo"] = g.Logo.DeepClone(),
                ["Settings"] = a.AccID == g.LeaderID,
                ["Joining"] = g.Joining
            });
        }

        void AddMember(Guild g, Account a)
        {
            foreach (Guild other in guilds.Values) other.Requests.Remove(a.AccID);
            g.Members.Add(a.AccID);
            a.GuildID = g.ID;
            a.GuildScore = 0;
        }

        /// <summary>Takes the member out; the leader's place passes on, an empty guild is gone.</summary>
        void RemoveMember(Guild g, Account a)
        {
            g.Members.Remove(a.AccID);
            g.KickVotes.Remove(a.AccID);
            foreach (HashSet<int> voters in g.KickVotes.Values) voters.Remove(a.AccID);
            a.GuildID = 0;
            a.GuildScore = 0;
            if (g.Members.Count == 0)
            {
                guilds.Remove(g.ID);
            }
            else if (g.LeaderID == a.AccID)
            {
                g.LeaderID = g.Members.OrderByDescending(id => ById(id).GuildScore).First();
            }
        }

        /// <summary>Members by score (then joining order), as the viewer sees them.</summary>
        List<Account> SortedMembers(Guild g)
        {
            return g.Members.Select(ById).OrderByDescending(m => m.GuildScore).ThenBy(m => g.Members.IndexOf(m.AccID)).ToList();
        }

        /// <summary>
        /// GuildMembersResponse of one page. CanVoteForKick: 2 on the viewer's own row (leave), 3 on
        /// others' rows for the leader (expel), 1 for other members (vote), 0 for join requests.
        /// </summary>
        string MembersPage(Guild g, List<Account> rows, Account viewer, int page, bool requests)
        {
            if (page < 1) page = 1;
            JsonArray members = new JsonArray();
            foreach (Account m in rows.Skip((page - 1) * PageSize).Take(PageSize))
            {
                HashSet<int> votes;
                int canVote = requests ? 0 : m == viewer ? 2 : viewer.AccID == g.LeaderID ? 3 : 1;
                members.Add(new JsonObject
                {
                    ["MemberID"] = m.AccID,
                    ["IsLed"] = !requests && m.AccID == g.LeaderID,
                    ["MemberName"] = m.Name,
                    ["MemberScore"] = requests ? 0 : m.GuildScore,
                    ["VotesForKick"] = !requests && g.KickVotes.TryGetValue(m.AccID, out votes) ? votes.Count : 0,
                    ["CanVoteForKick"] = canVote
                });
            }
            return Json(new JsonObject { ["ResponseCode"] = 0, ["Members"] = members });
        }

        /// <summary>MainInfoRequest {ServerHashCode} -> CurrentGuildInfo.</summary>
        string GetGuild(JsonObject q)
        {
            Account a = ByHash(q);
            return a == null ? Code(1) : GuildInfo(a);
        }

        /// <summary>{name} -> {ResponseCode, Guilds[GuildID, GuildName, ..., JState]}: names holding it.</summary>
        string FindGuild(JsonObject q)
        {
            if (ByHash(q) == null) return Code(1);
            string name = (Str(q, "name") ?? string.Empty).Trim();
            JsonArray found = new JsonArray();
            foreach (Guild g in guilds.Values.Where(g => g.Name.IndexOf(name, System.StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(Score).ThenBy(g => g.ID).Take(PageSize))
            {
                found.Add(new JsonObject
                {
                    ["GuildID"] = g.ID,
                    ["GuildName"] = g.Name,
                    ["GuildLevel"] = g.Level,
                    ["GuildScore"] = Score(g),
                    ["GuildMembers"] = g.Members.Count,
                    ["GuildDescription"] = g.Desc,
                    ["GuildLogo"] = g.Logo.DeepClone(),
                    ["JState"] = g.Joining
                });
            }
            return Json(new JsonObject { ["ResponseCode"] = 0, ["Guilds"] = found });
        }

        /// <summary>{Page} -> {ResponseCode, Guilds[GuildID, GuildName, GuildScore, GuildLogo]}, 10 a page.</summary>
        string GuildsRanking(JsonObject q)
        {
            if (ByHash(q) == null) return Code(1);
            int page = System.Math.Max(1, Int(q, "Page"));
            JsonArray list = new JsonArray();
            foreach (Guild g in guilds.Values.OrderByDescending(Score).ThenBy(g => g.ID).Skip((page - 1) * PageSize).Take(PageSize))
            {
                list.Add(new JsonObject { ["GuildID"] = g.ID, ["GuildName"] = g.Name, ["GuildScore"] = Score(g), ["GuildLogo"] = g.Logo.DeepClone() });
            }
            return Json(new JsonObject { ["ResponseCode"] = 0, ["Guilds"] = list });
        }

        /// <summary>{page} -> GuildMembersResponse of the asker's guild.</summary>
        string GuildMembers(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            Guild g = GuildOf(a);
            if (g == null) return Code(3);
            return MembersPage(g, SortedMembers(g), a, Int(q, "page"), false);
        }

        /// <summary>{page} -> the join requests as GuildMembersResponse; the leader only.</summary>
        string GuildMembersRequests(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            Guild g = GuildOf(a);
            if (g == null) return Code(3);
            if (g.LeaderID != a.AccID) return Code(2);
            return MembersPage(g, g.Requests.Select(ById).ToList(), a, Int(q, "page"), true);
        }

        /// <summary>{} -> {ResponseCode, CurrentCoins, NextCoins}.</summary>
        string GuildImproveData(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            Guild g = GuildOf(a);
            if (g == null) return Code(3);
            return Json(new JsonObject { ["ResponseCode"] = 0, ["CurrentCoins"] = g.Coins, ["NextCoins"] = NextCoins(g) });
        }

        /// <summary>
        /// {Coins} (hundredths) -> {ResponseCode, CurrentCoins, NextCoins, SentCoins, Level}: the
        /// treasury grows, and each full NextCoins raises the level; the giver's score grows.
        /// </summary>
        string GuildSendCoins(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            Guild g = GuildOf(a);
            if (g == null) return Code(3);
            int coins = Int(q, "Coins");
            if (coins <= 0) return Code(6);
            g.Coins += coins;
            a.GuildScore += coins / 100;
            while (g.Coins >= NextCoins(g))
            {
                g.Coins -= NextCoins(g);
                g.Level++;
            }
            return Json(new JsonObject
            {
                ["ResponseCode"] = 0,
                ["CurrentCoins"] = g.Coins,
                ["NextCoins"] = NextCoins(g),
                ["SentCoins"] = coins,
                ["Level"] = g.Level
            });
        }

        /// <summary>
        /// {GuildID} -> CurrentGuildInfo: an open guild takes the asker in (0); one by request files
        /// the request and the asker stays without a guild (3).
        /// </summary>
        string GuildJoin(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            if (GuildOf(a) != null) return GuildInfo(a);
            Guild g;
            if (!guilds.TryGetValue(Int(q, "GuildID"), out g)) return Code(4);
            if (g.Members.Count >= g.Level * 5) return Code(6);
            if (g.Joining == 0)
            {
                AddMember(g, a);
            }
            else if (!g.Requests.Contains(a.AccID))
            {
                g.Requests.Add(a.AccID);
            }
            return GuildInfo(a);
        }

        /// <summary>
        /// {UserID}: the asker's own id leaves the guild (-> CurrentGuildInfo, 3); another member's
        /// id is an expel by the leader (-> ResponseCode 5, the client reloads the members).
        /// </summary>
        string GuildLeave(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            Guild g = GuildOf(a);
            if (g == null) return GuildInfo(a);
            int user = Int(q, "UserID");
            if (user == 0 || user == a.AccID)
            {
                RemoveMember(g, a);
                return GuildInfo(a);
            }
            if (g.LeaderID != a.AccID) return Code(2);
            Account target = ById(user);
            if (target != null && target.GuildID == g.ID) RemoveMember(g, target);
            return Code(5);
        }

        /// <summary>{name, desc, logo} -> CurrentGuildInfo of the new guild, led by the asker.</summary>
        string GuildCreate(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            if (GuildOf(a) != null) return Code(2);
            string name = (Str(q, "name") ?? string.Empty).Trim();
            if (name.Length < 3) return Code(7);
            if (guilds.Values.Any(x => string.Equals(x.Name, name, System.StringComparison.OrdinalIgnoreCase))) return Code(8);
            Guild g = new Guild
            {
                ID = nextGuildId++,
                Name = name,
                Desc = Str(q, "desc") ?? string.Empty,
                Logo = Obj(q, "logo") ?? DefaultLogo(),
                LeaderID = a.AccID
            };
            guilds[g.ID] = g;
            AddMember(g, a);
            return GuildInfo(a);
        }

        /// <summary>
        /// {Member, Value}: Value above 0 votes to kick the member, otherwise takes the vote back;
        /// only counted. -> GuildMembersResponse of the page holding that member.
        /// </summary>
        string GuildKickVote(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            Guild g = GuildOf(a);
            if (g == null) return Code(3);
            int member = Int(q, "Member");
            if (member != a.AccID && g.Members.Contains(member))
            {
                HashSet<int> voters;
                if (!g.KickVotes.TryGetValue(member, out voters))
                {
                    voters = new HashSet<int>();
                    g.KickVotes[member] = voters;
                }
                if (Int(q, "Value") > 0) voters.Add(a.AccID);
                else voters.Remove(a.AccID);
            }
            List<Account> rows = SortedMembers(g);
            int index = rows.FindIndex(m => m.AccID == member);
            return MembersPage(g, rows, a, index < 0 ? 1 : index / PageSize + 1, false);
        }

        /// <summary>{Join, Desc} -> {ResponseCode, Join}; the leader only.</summary>
        string GuildSaveSettings(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            Guild g = GuildOf(a);
            if (g == null) return Code(3);
            if (g.LeaderID != a.AccID) return Code(2);
            g.Joining = Int(q, "Join") == 1 ? 1 : 0;
            string desc = Str(q, "Desc");
            if (desc != null) g.Desc = desc;
            return Json(new JsonObject { ["ResponseCode"] = 0, ["Join"] = g.Joining });
        }

        /// <summary>{User, State}: the leader takes the request in (true, while there is room) or turns it down.</summary>
        string GuildAcceptMemberReq(JsonObject q)
        {
            Account a = ByHash(q);
            if (a == null) return Code(1);
            Guild g = GuildOf(a);
            if (g == null) return Code(3);
            if (g.LeaderID != a.AccID) return Code(2);
            int user = Int(q, "User");
            if (!g.Requests.Remove(user)) return Code(4);
            Account applicant = ById(user);
            if (Bool(q, "State") && applicant != null && applicant.GuildID == 0)
            {
                if (g.Members.Count >= g.Level * 5) return Code(6);
                AddMember(g, applicant);
            }
            return Code(0);
        }
    }
}
