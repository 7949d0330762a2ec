/*
 * Runs the client side of the guild features: it sends JSON requests to the game server, keeps the
 * replies in one GuildSystemInfo cache saved as JSON through PlayerPrefsLoader, and passes the
 * results to static UI section references. Most request methods follow one pattern: load the cache
 * if needed, compare UtcNow with a stored timestamp for that action, and then either send the
 * request with a callback or show the cached data again. Callbacks treat the literal reply "error"
 * as a transport failure. Otherwise they parse a ResponseCode, where 0 means success, store and
 * save the result, and refresh the matching section; any other code shows a translated message
 * with the code appended. Timestamps use "0" to mean "never" and are written in the global date
 * format with the invariant culture, so they round-trip through ParseExact.
 */
using System;
using System.Text.RegularExpressions;
using AppSettings;
using GuildsSystem.Classes;
using GuildsSystem.UI;
using SystemMessage;
using UnityEngine;
using Server;
using Characters;


namespace GuildsSystem
{

    /// <summary>
    /// Every member is static, so the cache and the UI references are shared by all callers and
    /// there is no per-instance state.
    /// </summary>
    public class GuildsSystemMain
    {
        /// <summary>
        /// Null until LoadSystemInfo runs. Request methods call it first, but some callbacks, such
        /// as ImproveDataResponse and SendCoinsForGuildResponse, use it without that check, so a
        /// request must have run before their replies arrive.
        /// </summary>
        public static GuildsSystem.Classes.GuildSystemInfo SystemInfo = null;
        //UI
        public static FindGuild FindGuildSection;
        /// <summary>
        /// These section references are dereferenced by the callbacks and throttled branches
        /// without null checks, so each must be assigned before a request that reaches it is sent.
        /// </summary>
        public static GuildsRanking GuildsRankingSection;
        public static GuildMembers GuildMembersSection;
        public static GuildMembersRequests MembersRequestSection;
        public static GuildImprove GuildImproveSection;
        public static GuildCreatNew CreateGuildSection;
        public static GuildSettings GuildSettingsUI;
        public static GuildsUIMain UIMain;

        //LOAD Info
        public static void LoadSystemInfo()
        {
            // Returning early keeps the in-memory cache instead of reloading it from prefs, so
            // timestamps set by requests but not yet saved are not lost.
            if (SystemInfo != null) return;

            if ( PlayerPrefsLoader.HasKey("GuildSystemInfo"))
            {
                // Rebuilds the whole cache from the JSON string last written by SaveSystemInfo
                // under the same key.
                SystemInfo = JsonUtility.FromJson<GuildsSystem.Classes.GuildSystemInfo>(PlayerPrefsLoader.GetString("GuildSystemInfo"));
            }
            else
            {
                // With nothing stored, a new default object is used, and nothing is written until
                // SaveSystemInfo runs.
                SystemInfo = new GuildsSystem.Classes.GuildSystemInfo();
            }
        }

        public static void SaveSystemInfo()
        {
            if (SystemInfo == null) return;

            // Always serializes the entire cache, so any timestamp changed in memory since the
            // last save is persisted here too.
            PlayerPrefsLoader.SetString("GuildSystemInfo", JsonUtility.ToJson(SystemInfo));
        }

        //Functions
        public static void GuildInfoRequest()
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            // If there is no stored time, the default lies exactly 15 seconds back, so the check
            // below (15 >= 15) passes and the first call always reaches the server.
            System.DateTime Last = DT.AddSeconds(-15);
            if (SystemInfo.LastInfoRequest != "0")
            {
                // ParseExact throws unless the stored string matches the current global format
                // exactly; every writer in this class uses that same format and the invariant
                // culture.
                Last = DateTime.ParseExact(SystemInfo.LastInfoRequest, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            // For example, with a last request at 12:00:00 and now 12:00:10, 10 < 15, so no
            // request is sent and the cached guild info is shown instead.
            if (DT.Subtract(Last).TotalSeconds >= 15)
            {
                MainInfoRequest request = new MainInfoRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                Server.Request.Instance.Json("getguild", JsonUtility.ToJson(request), GuildInfoResponse);
                // The time is stamped when the request is sent, not when the reply comes back, so
                // repeated calls within 15 seconds are suppressed even while a reply is still
                // pending; it is only saved at the next SaveSystemInfo.
                SystemInfo.LastInfoRequest = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // The throttled path shows whatever CurrentGuild already holds.
                GuildsSystemMain.UIMain.LoadGuildInfo();
            }
        }

        /// <summary>
        /// Shared callback for getguild, guildjoin and guildleave (used by both LeaveGuildRequest
        /// and KickUserRequest), so all of these replies must parse as CurrentGuildInfo.
        /// </summary>
        public static void GuildInfoResponse(string s)
        {
            if (s != "error")
            {
                // The null check comes after the "error" test, so a failed transport never creates
                // the cache.
                if (SystemInfo == null) LoadSystemInfo();

                GuildSystemInfo.CurrentGuildInfo response = JsonUtility.FromJson<GuildSystemInfo.CurrentGuildInfo>(s);
                if (response.ResponseCode == 0 || response.ResponseCode == 3) // Normal or need-actions response
                {
                    // Codes 0 and 3 both replace the cached guild completely; nothing from the
                    // previous CurrentGuild is merged.
                    SystemInfo.CurrentGuild = response;
                    SaveSystemInfo();
                    GuildsSystemMain.UIMain.LoadGuildInfo();
                }
                else
                if (response.ResponseCode == 5) { GuildMembersRequest(true, false); } else
                {
                    // Any other code, for example 2, appends " Code#2" to the translated text so
                    // the code is visible to the player.
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + response.ResponseCode, null);
                }
            }
            else
            {
                // A transport failure shows the same message with no code.
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }

        }

        /// <summary>
        /// r is passed as the name to search for; searches are limited to one every 3 seconds.
        /// </summary>
        public static void FindGuildRequest(string r)
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            System.DateTime Last = DT.AddSeconds(-3);
            if (SystemInfo.LastFindRequest != "0")
            {
                Last = DateTime.ParseExact(SystemInfo.LastFindRequest, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (DT.Subtract(Last).TotalSeconds >= 3)
            {
                FindGuildRequest request = new FindGuildRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                request.name = r;
                Server.Request.Instance.Json("findguild", JsonUtility.ToJson(request), FindGuildResponse);

                SystemInfo.LastFindRequest = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // No search result is cached, so a throttled search hands null to the section
                // instead of the previous result.
                FindGuildSection.LoadGuild(null);
            }
        }

        public static void FindGuildResponse(string s)
        {
            if (s != "error")
            {
                // Only code 0 reaches the section; the callback does not read or write the cache.
                FindGuildResponse response = JsonUtility.FromJson<FindGuildResponse>(s);
                if (response.ResponseCode == 0)
                {
                    FindGuildSection.LoadGuild(response);
                }
                else
                {
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + response.ResponseCode, null);
                }
            }
            else
            {
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }
        }

        /// <summary>
        /// page is sent as-is; the client version goes with it so the server can check it.
        /// </summary>
        public static void GuildsRankingRequest(int page)
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            System.DateTime Last = DT.AddSeconds(-3);
            if (SystemInfo.LastGuildsRankingRequest != "0")
            {
                Last = DateTime.ParseExact(SystemInfo.LastGuildsRankingRequest, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (DT.Subtract(Last).TotalSeconds >= 3)
            {
                GuildsRankingRequest request = new GuildsRankingRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                request.Version = Application.version;
                request.Page = page;
                Server.Request.Instance.Json("guildsranking", JsonUtility.ToJson(request), GuildsRankingResponse);

                SystemInfo.LastGuildsRankingRequest = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // A throttled call shows the last stored ranking, whatever page it came from.
                GuildsRankingSection.LoadGuild(SystemInfo.GuildsRanking);
            }
        }

        public static void GuildsRankingResponse(string s)
        {
            if (s != "error")
            {
                GuildsRankingResponse response = JsonUtility.FromJson<GuildsRankingResponse>(s);
                // This first save persists the timestamps stamped at send time before the reply
                // code is checked, so they survive even when the code is not 0.
                SaveSystemInfo();
                if (response.ResponseCode == 0)
                {
                    SystemInfo.GuildsRanking = response;
                    // Restamping at arrival means the 3-second window counts from when the reply
                    // landed, not from when it was sent.
                    SystemInfo.LastGuildsRankingRequest = System.DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                    // Saved again, so the new ranking is kept too.
                    SaveSystemInfo();
                    GuildsRankingSection.LoadGuild(SystemInfo.GuildsRanking);
                }
                else
                {
                    // On a failure code the section is given null before the message is shown,
                    // which clears the ranking that was displayed.
                    GuildsRankingSection.LoadGuild(null);
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + response.ResponseCode, null);
                }
            }
            else
            {
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }
        }

        /// <summary>
        /// The request flag picks one of two lists, the member list or the join-request list, each
        /// with its own endpoint, timestamp and page source. force skips the 5-second throttle, as
        /// GuildInfoResponse does for code 5.
        /// </summary>
        public static void GuildMembersRequest(bool force = false, bool request = false)
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            System.DateTime Last = DT.AddSeconds(-5);
            string LastMemReq = SystemInfo.LastMembersRequest;
            // The throttle check reads the timestamp of the list being asked for, so fetching one
            // list does not hold back the other.
            if (request) LastMemReq = SystemInfo.LastMembersReq;
            if (LastMemReq != "0")
            {
                Last = DateTime.ParseExact(LastMemReq, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            // For example, with the last fetch 3 seconds ago, 3 < 5 and no fetch is sent unless
            // force is true; with force true it is sent whatever the timestamp says.
            if (DT.Subtract(Last).TotalSeconds >= 5 || force)
            {
                GuildMembersRequest membersRequest = new GuildMembersRequest();
                membersRequest.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                membersRequest.Version = Application.version;

                if (!request)
                {
                    // The page comes from the section's current page, so the section must be set
                    // before calling.
                    membersRequest.page = GuildMembersSection.page;
                    Server.Request.Instance.Json("guildmembers", JsonUtility.ToJson(membersRequest), GuildMembersResponse);
                    SystemInfo.LastMembersRequest = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    membersRequest.page = MembersRequestSection.page;
                    Server.Request.Instance.Json("guildmembersrequests", JsonUtility.ToJson(membersRequest), GuildMembersReqResponse);
                    SystemInfo.LastMembersReq = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else
            {
                // The throttled path shows the cached member list.
                GuildMembersSection.LoadMembers(SystemInfo.GuildMembers);
            }
        }

        public static void GuildMembersResponse(string s)
        {
            if (s != "error")
            {
                // Also receives guildkickvote replies, so a vote reply must have the
                // members-response shape and replaces the cached list.
                GuildMembersResponse response = JsonUtility.FromJson<GuildMembersResponse>(s);
                SaveSystemInfo();
                if (response.ResponseCode == 0)
                {
                    SystemInfo.GuildMembers = response;
                    SystemInfo.LastMembersRequest = System.DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                    // Saved again, so the new member list is kept too.
                    SaveSystemInfo();
                    GuildMembersSection.LoadMembers(SystemInfo.GuildMembers);
                }
                else
                {
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + response.ResponseCode, null);
                }
            }
            else
            {
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }
        }

        /// <summary>
        /// Join-request replies are passed straight to their section and are not stored in the
        /// cache; only their timestamp is kept.
        /// </summary>
        public static void GuildMembersReqResponse(string s)
        {
            if (s != "error")
            {
                GuildMembersResponse response = JsonUtility.FromJson<GuildMembersResponse>(s);
                SaveSystemInfo();
                if (response.ResponseCode == 0)
                {
                    SystemInfo.LastMembersReq = System.DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                    MembersRequestSection.LoadMembers(response);
                }
                else
                {
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + response.ResponseCode, null);
                }
            }
            else
            {
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }
        }

        public static void ImproveDataRequest()
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            // If there is no stored time, Last defaults to 15 minutes back, which passes the check
            // below.
            System.DateTime Last = DT.AddMinutes(-15);
            if (SystemInfo.LastImproveDataRequest != "0")
            {
                Last = DateTime.ParseExact(SystemInfo.LastImproveDataRequest, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            // For example, with the last fetch 10 seconds ago, 10 < 15, so the cached improve data
            // is shown.
            if (DT.Subtract(Last).TotalSeconds >= 15)
            {
                GuildImproveDataRequest request = new GuildImproveDataRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                Server.Request.Instance.Json("guildimprovedata", JsonUtility.ToJson(request), ImproveDataResponse);

                SystemInfo.LastImproveDataRequest = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                GuildImproveSection.LoadData(SystemInfo.GuildImproveData);
            }
        }

        public static void ImproveDataResponse(string s)
        {
            if (s != "error")
            {
                // The parsed reply is stored and saved before its code is checked, so a failure
                // reply also becomes the cached improve data.
                SystemInfo.GuildImproveData = JsonUtility.FromJson<GuildImproveDataResponse>(s);
                SystemInfo.LastImproveDataRequest = System.DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                SaveSystemInfo();
                if (SystemInfo.GuildImproveData.ResponseCode == 0)
                {
                    GuildImproveSection.LoadData(SystemInfo.GuildImproveData);
                }
                else
                {
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + SystemInfo.GuildImproveData.ResponseCode, null);
                }
            }
            else
            {
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }
        }

        /// <summary>
        /// Contributions are throttled to one every 15 seconds; a throttled call simply does
        /// nothing and shows nothing.
        /// </summary>
        public static void SendCoinsForGuild(int Coins)
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            System.DateTime Last = DT.AddSeconds(-15);
            if (SystemInfo.LastCoinsGuildSend != "0")
            {
                Last = DateTime.ParseExact(SystemInfo.LastCoinsGuildSend, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (DT.Subtract(Last).TotalSeconds >= 15)
            {
                GuildCoinsSendRequest request = new GuildCoinsSendRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                // The amount is multiplied by 100 before sending, so 5 becomes 500.
                request.Coins = Coins * 100;
                Server.Request.Instance.Json("guildsendcoins", JsonUtility.ToJson(request), SendCoinsForGuildResponse);

                SystemInfo.LastCoinsGuildSend = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public static void SendCoinsForGuildResponse(string s)
        {

            if (s != "error")
            {
                GuildCoinsSendResponse response = JsonUtility.FromJson<GuildCoinsSendResponse>(s);
                // Both stamps are refreshed, so an improve-data fetch within 15 seconds shows the
                // cache patched below instead of asking the server.
                SystemInfo.LastCoinsGuildSend = System.DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                SystemInfo.LastImproveDataRequest = System.DateTime.UtcNow.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                SaveSystemInfo();

                if (response.ResponseCode == 0) // Normal response
                {
                    // Only the two coin figures are patched into the cached improve data; the
                    // other fields keep their earlier values.
                    SystemInfo.GuildImproveData.CurrentCoins = response.CurrentCoins;
                    SystemInfo.GuildImproveData.NextCoins = response.NextCoins;
                    // The deduction uses the SentCoins reported by the server, not the amount
                    // requested, and the balance is clamped so it never goes below 0.
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins -= response.SentCoins;
                    if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins <= 0) CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins = 0;
                    CharactersStorage.SaveLocalCharParameters(false);
                    // The main guild view is saved and reloaded only when the server reports a
                    // different level.
                    if (response.Level != SystemInfo.CurrentGuild.GuildLevel)
                    {
                        SystemInfo.CurrentGuild.GuildLevel = response.Level;
                        SaveSystemInfo();
                        GuildsSystemMain.UIMain.LoadGuildInfo();
                    }
                    // The improve section always redraws after a successful contribution, whether
                    // or not the level changed.
                    GuildImproveSection.LoadData(SystemInfo.GuildImproveData);
                }
                else
                {
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + response.ResponseCode, null);
                }
            }
            else
            {
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }
        }

        /// <summary>
        /// The join reply goes to GuildInfoResponse, so a successful join replaces CurrentGuild; a
        /// throttled call does nothing.
        /// </summary>
        public static void JoinGuildRequest(int GuildID)
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            System.DateTime Last = DT.AddSeconds(-15);
            if (SystemInfo.LastJoinGuildRequest != "0")
            {
                Last = DateTime.ParseExact(SystemInfo.LastJoinGuildRequest, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (DT.Subtract(Last).TotalSeconds >= 15)
            {
                GuildJoinRequest request = new GuildJoinRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                request.GuildID = GuildID;
                // Reusing the guild-info callback means the server reply must parse as
                // CurrentGuildInfo.
                Server.Request.Instance.Json("guildjoin", JsonUtility.ToJson(request), GuildInfoResponse);

                SystemInfo.LastJoinGuildRequest = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

        }

        /// <summary>
        /// Votes are throttled to one every 15 seconds. MemberID and Value are sent unchanged, and
        /// the reply refreshes the member list through GuildMembersResponse.
        /// </summary>
        public static void VoteForKickRequest(int MemberID, int Value)
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            System.DateTime Last = DT.AddSeconds(-15);
            if (SystemInfo.LastMemberKickVoteRequest != "0")
            {
                Last = DateTime.ParseExact(SystemInfo.LastMemberKickVoteRequest, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (DT.Subtract(Last).TotalSeconds >= 15)
            {
                GuildMemberKickRequest request = new GuildMemberKickRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                request.Member = MemberID;
                request.Value = Value;
                Server.Request.Instance.Json("guildkickvote", JsonUtility.ToJson(request), GuildMembersResponse);

                SystemInfo.LastMemberKickVoteRequest = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

        }

        public static void LeaveGuildRequest()
        {
            if (SystemInfo == null) LoadSystemInfo();
            // This is sent only when the cached guild code is 0, the same code that makes
            // CreateGuildRequest refuse. There is no timestamp throttle here.
            if (SystemInfo.CurrentGuild.ResponseCode != 0) return;


            GuildLeaveRequest request = new GuildLeaveRequest();
            request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
            // It sends the player's own account id, while KickUserRequest sends another user's id
            // to the same endpoint.
            request.UserID = CharactersStorage.Instance.PlayerCharParams.AccID;

            Server.Request.Instance.Json("guildleave", JsonUtility.ToJson(request), GuildInfoResponse);
        }

        public static void KickUserRequest(int User)
        {
            if (SystemInfo == null) LoadSystemInfo();
            // Kicking uses the same guard and endpoint as leaving, so the reply also replaces
            // CurrentGuild through GuildInfoResponse.
            if (SystemInfo.CurrentGuild.ResponseCode != 0) return;

            GuildLeaveRequest request = new GuildLeaveRequest();
            request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
            request.UserID = User;

            Server.Request.Instance.Json("guildleave", JsonUtility.ToJson(request), GuildInfoResponse);


        }

        public static void CreateGuildRequest()
        {
            if (SystemInfo == null) LoadSystemInfo();
            // Creation stops if the cached code is 0, if no logo recipe is selected, or if the raw
            // name has fewer than 3 characters.
            if (SystemInfo.CurrentGuild.ResponseCode == 0) return;
            if (CreateGuildSection.CurrentRecipe == null) return;
            if (CreateGuildSection.NameInput.text.Length < 3) return;

            GuildCreateRequest request = new GuildCreateRequest();
            request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");


            // The lazy pattern removes each tag-like span separately, so "a<b>c<i>d" becomes
            // "acd". The length check above runs on the text before this stripping.
            request.name = Regex.Replace(CreateGuildSection.NameInput.text, "<.*?>", String.Empty);
            request.desc = Regex.Replace(CreateGuildSection.DescInput.text, "<.*?>", String.Empty);
            // The selected recipe is sent as the logo value.
            request.logo = CreateGuildSection.CurrentRecipe;


            Server.Request.Instance.Json("guildcreate", JsonUtility.ToJson(request), CreateGuildResponse);


        }
        
        /// <summary>
        /// The creation callback handles codes 0 and 3 the same way: it deducts the cost, replaces
        /// CurrentGuild, saves both, and refreshes the main view.
        /// </summary>
        public static void CreateGuildResponse(string s)
        {
            if (s != "error")
            {
                if (SystemInfo == null) LoadSystemInfo();

                // The reply has the same shape as the getguild reply, so a successful creation can
                // be stored directly as CurrentGuild.
                GuildSystemInfo.CurrentGuildInfo response = JsonUtility.FromJson<GuildSystemInfo.CurrentGuildInfo>(s);
                if (response.ResponseCode == 0)
                {
                    // The creation cost is taken locally on success, with no clamp at zero, and saved.
                    CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins -= GuildCreatNew.CreateCost;
                    CharactersStorage.SaveLocalCharParameters(false);
                    SystemInfo.CurrentGuild = response;
                    SaveSystemInfo();
                    GuildsSystemMain.UIMain.LoadGuildInfo();
                }
                else
                if (response.ResponseCode == 3) { CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins -= GuildCreatNew.CreateCost; CharactersStorage.SaveLocalCharParameters(false); SystemInfo.CurrentGuild = response; SaveSystemInfo(); GuildsSystemMain.UIMain.LoadGuildInfo(); } else
                {
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + response.ResponseCode, null);
                }
            }
            else
            {
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }

        }


        /// <summary>
        /// Settings saves are throttled to one every 15 seconds; the guild guards are checked only
        /// after the throttle check passes.
        /// </summary>
        public static void SaveGuildSettingsRequest()
        {
            if (SystemInfo == null) LoadSystemInfo();
            System.DateTime DT = System.DateTime.UtcNow;
            System.DateTime Last = DT.AddSeconds(-15);
            if (SystemInfo.LastSaveSettings != "0")
            {
                Last = DateTime.ParseExact(SystemInfo.LastSaveSettings, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (DT.Subtract(Last).TotalSeconds >= 15)
            {
                if (SystemInfo.CurrentGuild.ResponseCode != 0) return;
                // Only a cached guild whose Settings flag is true may save settings.
                if (SystemInfo.CurrentGuild.Settings == false) return;
                GuildSaveSettingsRequest request = new GuildSaveSettingsRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                request.Version = Application.version;
                // Open gives 0 and request gives 1; if neither toggle is on, Join keeps whatever
                // value the new request object starts with.
                if(GuildSettingsUI.JoiningOpen.isOn)
                {
                    request.Join = 0;
                }
                else
                if (GuildSettingsUI.JoiningRequest.isOn)
                {
                    request.Join = 1;
                }
                // Tag-like spans are stripped in the same way as at guild creation.
                string desc = Regex.Replace(GuildSettingsUI.DescInput.text, "<.*?>", String.Empty);
                request.Desc = desc;

                // The timestamp is set before sending, so even a failed save blocks the next
                // attempt for 15 seconds.
                SystemInfo.LastSaveSettings = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                // The local description is updated at once, before the server confirms; the join
                // mode is updated only from the reply.
                SystemInfo.CurrentGuild.Desc = desc;
                Server.Request.Instance.Json("guildsavesettings", JsonUtility.ToJson(request), SaveGuildSettingsResponse);
            }
        }

        public static void SaveGuildSettingsResponse(string s)
        {


            if (s != "error")
            {
                if (SystemInfo == null) LoadSystemInfo();

                GuildSaveSettingsResponse response = JsonUtility.FromJson<GuildSaveSettingsResponse>(s);

                if (response.ResponseCode == 0)
                {
                    // Joining is taken from the server's reply, not from the toggles.
                    SystemInfo.CurrentGuild.Joining = response.Join;
                    SaveSystemInfo();
                    // The settings UI reloads from the cache after the save.
                    GuildSettingsUI.LoadUI();
                }
                else
                {
                    SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"] + " Code#" + response.ResponseCode, null);
                }
            }
            else
            {
                SystemMessageUpdater.Instance.ShowMessage(TranslationEngine.Instance.Trans["System_Message_Label#1"], TranslationEngine.Instance.Trans["System_Message_Text#1"], null);
            }

        }

        /// <summary>
        /// Returns true only when the accept or reject is actually sent; the guards and the
        /// throttle return false so the caller can tell.
        /// </summary>
        public static bool AcceptToGuildRequest( bool state, int User)
        {
            if (SystemInfo == null) LoadSystemInfo();
            if (SystemInfo.CurrentGuild.ResponseCode != 0) return false;
            if (SystemInfo.CurrentGuild.Settings == false) return false;
            System.DateTime DT = System.DateTime.UtcNow;
            System.DateTime Last = DT.AddSeconds(-15);
            // This shares the LastSaveSettings timestamp with SaveGuildSettingsRequest, so either
            // call blocks the other for 15 seconds.
            if (SystemInfo.LastSaveSettings != "0")
            {
                Last = DateTime.ParseExact(SystemInfo.LastSaveSettings, SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (DT.Subtract(Last).TotalSeconds >= 15)
            {
                GuildAcceptMemberRequest request = new GuildAcceptMemberRequest();
                request.ServerHashCode = PlayerPrefsLoader.GetString("ServerHashCode");
                request.User = User;
                request.State = state;
                SystemInfo.LastSaveSettings = DT.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                // With a null callback the reply is not handled, and nothing in the cache changes.
                Server.Request.Instance.Json("guildacceptmemberreq", JsonUtility.ToJson(request), null);
                return true;
            }
            return false;
        }

    }
}
