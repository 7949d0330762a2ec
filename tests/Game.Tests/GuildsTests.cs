using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using AppSettings;
using Characters;
using Characters.Parameters;
using GuildsSystem;
using GuildsSystem.UI;
using SystemMessage;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scene 2's guild window against the server stand-in; the other heroes are made and act
    /// through the server, as other players' clients would.
    /// </summary>
    public class GuildsTests
    {
        /// <summary>
        /// One client is shared by every helper and test; each call blocks on .Result, so requests
        /// go out one at a time from the test thread.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();

        /// <summary>A hero of another player: the server's id and hash.</summary>
        sealed class Other
        {
            /// <summary>
            /// ID is the server's AccID; Hash is what later requests send as ServerHashCode to act
            /// as this hero.
            /// </summary>
            public int ID;
            public string Hash;
        }

        /// <summary>
        /// The hash is written into the body passed in, so a caller's object is changed. The body
        /// goes as UTF-8 JSON, and the reply must parse as a JSON object or AsObject throws.
        /// </summary>
        static JsonObject Post(GameRun run, string endpoint, string hash, JsonObject body = null)
        {
            body = body ?? new JsonObject();
            body["ServerHashCode"] = hash;
            var reply = Http.PostAsync(run.Url + endpoint, new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")).Result;
            return JsonNode.Parse(reply.Content.ReadAsStringAsync().Result).AsObject();
        }

        static Other Hero(GameRun run, string name)
        {
            // createchar gets a null hash, written as JSON null, because the hero does not exist
            // yet; the reply carries the new AccID and hash.
            JsonObject r = Post(run, "createchar", null, new JsonObject { ["Character_Name"] = name });
            return new Other { ID = (int)r["AccID"], Hash = (string)r["hash"] };
        }

        /// <summary>Another player's guild, led by a new hero; join 1: by request.</summary>
        static Other Leader(GameRun run, string hero, string guild, int join = 0)
        {
            // The new hero creates the guild and so leads it. With join 0 the settings call is
            // skipped and the guild keeps the server's default joining, which the find test shows
            // as open.
            Other o = Hero(run, hero);
            Post(run, "guildcreate", o.Hash, new JsonObject { ["name"] = guild, ["desc"] = guild + " desc" });
            if (join != 0) Post(run, "guildsavesettings", o.Hash, new JsonObject { ["Join"] = join });
            return o;
        }

        /// <summary>
        /// The hash the client saved for the player's own hero, so Post can act as the player
        /// without going through the UI.
        /// </summary>
        static string MyHash => PlayerPrefsLoader.GetString("ServerHashCode");

        static JsonObject Guild(GameRun run, string hash)
        {
            // In these tests getguild answers ResponseCode 0 for a hero in a guild and 3 for a
            // hero in none, as the NoGuild checks beside it show.
            return Post(run, "getguild", hash);
        }

        /// <summary>A new player's hero in the first town (scene 2), the guild window in it.</summary>
        static GameRun Town()
        {
            var run = new GameRun();
            // A new start of the game: the guild state is loaded once a session.
            GuildsSystemMain.SystemInfo = null;
            run.NewHeroInTown("Tester");
            return run;
        }

        /// <summary>As if every guild cooldown had run out.</summary>
        static void Cooled()
        {
            // The client keeps the time of the last request of each kind as a string. "0" in all
            // of them lets the next request of any kind go out. JoinRequestsAcceptedAndTurnedDown
            // shows a tap made without this being ignored.
            var s = GuildsSystemMain.SystemInfo;
            s.LastInfoRequest = s.LastFindRequest = s.LastGuildsRankingRequest = s.LastMembersRequest = s.LastMembersReq = "0";
            s.LastImproveDataRequest = s.LastCoinsGuildSend = s.LastJoinGuildRequest = s.LastMemberKickVoteRequest = s.LastSaveSettings = "0";
        }

        /// <summary>The guild window opened (its tap) and answered.</summary>
        static void Open(GameRun run)
        {
            // Cooled comes first because Open is called again after earlier requests in the same
            // test. RunUntil returns once MainLoading is hidden, that is, once the answer has been
            // applied.
            Cooled();
            GuildsSystemMain.UIMain.RequestGuildInfo();
            Assert.True(run.RunUntil(() => !GuildsSystemMain.UIMain.MainLoading.activeSelf));
        }

        static T[] Rows<T>(Transform content) where T : Component
        {
            // GetComponentsInChildren without arguments skips inactive objects, so rows hidden
            // after an action drop out of the count. Rows come in hierarchy order, which the
            // name-order asserts rely on.
            return content.GetComponentsInChildren<T>();
        }

        static void Ok(string text)
        {
            // Checks that the confirmation dialog is up with exactly that text, then confirms it
            // by tapping Ok as the player would.
            Assert.True(SystemMessageUpdater.Instance.Panel.activeSelf);
            Assert.Equal(text, SystemMessageUpdater.Instance.Text.text);
            SystemMessageUpdater.Instance.Ok();
        }

        static int Coins
        {
            // Setting this stands in for the player having earned coins; the windows read it when
            // they open or check input.
            get { return CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins; }
            set { CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins = value; }
        }

        [Fact]
        public void InfoShowsNoGuildThenThePlayersGuild()
        {
            using (var run = Town())
            {
                GuildsUIMain ui = GuildsSystemMain.UIMain;
                // A new hero is in no guild, so the window offers create, find and rating.
                Open(run);
                Assert.True(ui.NoGuild.activeSelf);
                Assert.False(ui.CurrentGuild.activeSelf);
                Assert.True(ui.CreateGuild.activeSelf && ui.FindGuild.activeSelf && ui.GuildRating.activeSelf);

                Other lead = Leader(run, "Aldric", "Silver Hand");
                // The leader donates 12345 before the player joins. After the join the window is
                // expected to show level 2, score 123, treasury 23/200 and members 2/10, the
                // leader and the player.
                Post(run, "guildsendcoins", lead.Hash, new JsonObject { ["Coins"] = 12345 });
                JsonObject join = Post(run, "guildjoin", MyHash, new JsonObject { ["GuildID"] = 1 });
                Assert.Equal(0, (int)join["ResponseCode"]);
                Open(run);
                Assert.False(ui.NoGuild.activeSelf);
                Assert.True(ui.CurrentGuild.activeSelf && ui.DonateForGuild.activeSelf && ui.GuildMembers.activeSelf);
                // A plain member sees neither settings nor join requests; the leader tests below
                // see them.
                Assert.False(ui.GuildSettings.activeSelf || ui.MembersRequests.activeSelf);
                Assert.Equal("Silver Hand", ui.MainInfo.GuildNameText.text);
                Assert.Equal("2", ui.MainInfo.GuildLevelText.text);
                Assert.Equal("2/10", ui.MainInfo.GuildMembersText.text);
                Assert.Equal("123", ui.MainInfo.GuildScoreText.text);
                Assert.Equal("23/200", ui.MainInfo.GuildTreasury.text);
            }
        }

        [Fact]
        public void CreateWithLogoHistoryCostsTheCoins()
        {
            using (var run = Town())
            {
                Open(run);
                GuildCreatNew create = GuildsSystemMain.CreateGuildSection;
                create.OpenSection();
                // With a new hero's coins the cost reads 1000 and send is off, while the send
                // below takes 100000 coins, 150000 down to 50000.
                Assert.Equal("1000", create.CostText.text);
                Assert.False(create.SendButton.interactable);

                Coins = 150000;
                // Reopening the section makes it read the new coin count and turn send on.
                create.OpenSection();
                Assert.True(create.SendButton.interactable);
                var first = create.CurrentRecipe;
                // Each GenerateIcon makes a new recipe object, so NotSame shows that a new logo
                // was made.
                create.GenerateIcon();
                var second = create.CurrentRecipe;
                Assert.NotSame(first, second);
                // Previous shows the logo before the one just made.
                create.LoadPrevIcon();
                Assert.Same(first, create.CurrentRecipe);
                // Previous applies the logo and does not only select it: its fc colour is back on
                // FImage.
                Assert.Equal(first.fc, create.IconControlls.FImage.color);

                // The bold tags are expected to be dropped, both in the window and on the server.
                create.NameInput.text = "Iron <b>Wolves</b>";
                create.DescInput.text = "We hunt";
                create.SendDataForCreate();
                Assert.True(run.RunUntil(() => GuildsSystemMain.UIMain.CurrentGuild.activeSelf));
                Assert.Equal(50000, Coins);
                Assert.Equal("Iron Wolves", GuildsSystemMain.UIMain.MainInfo.GuildNameText.text);
                // The creator leads the guild, so the settings entry shows.
                Assert.True(GuildsSystemMain.UIMain.GuildSettings.activeSelf);
                JsonObject g = Guild(run, MyHash);
                Assert.Equal("Iron Wolves", (string)g["GuildName"]);
                // The server got the logo brought back with Previous, not the one generated last.
                Assert.Equal(first.fs, (int)g["GuildLogo"]["fs"]);

                // Saved, so the cost stays paid when the game is started again.
                Assert.Equal(50000, JsonUtility.FromJson<ParametersClass.Parameters>(PlayerPrefsLoader.GetString("Character_Parameters")).Coins);
            }
        }

        [Fact]
        public void CreateWithTooShortNameSendsNothing()
        {
            using (var run = Town())
            {
                Open(run);
                Coins = 150000;
                GuildCreatNew create = GuildsSystemMain.CreateGuildSection;
                create.OpenSection();
                // Two letters is too short a name, so nothing is sent.
                create.NameInput.text = "Ab";
                create.SendDataForCreate();
                // Steps a second of frames with a condition that is never true, time enough for a
                // request to be answered had one been sent.
                run.RunUntil(() => false, 1f);
                Assert.Equal(150000, Coins);
                Assert.True(GuildsSystemMain.UIMain.NoGuild.activeSelf);
                // The server still has no guild for the player.
                Assert.Equal(3, (int)Guild(run, MyHash)["ResponseCode"]);
            }
        }

        [Fact]
        public void FindThenRequestAClosedGuildAndJoinAnOpenOne()
        {
            using (var run = Town())
            {
                // Open Hall keeps the default joining; Closed Hall is switched to by-request with
                // join 1.
                Leader(run, "Aldric", "Open Hall");
                Other closed = Leader(run, "Brenna", "Closed Hall", 1);
                Open(run);
                FindGuild find = GuildsSystemMain.FindGuildSection;
                // Lowercase "hall" finds both guilds, in creation order as the asserted sequence
                // requires.
                find.Input.text = "hall";
                find.FindGuildsRequest();
                Assert.True(run.RunUntil(() => !find.LoadingObj.activeSelf));
                FindGuildElement[] rows = Rows<FindGuildElement>(find.Content);
                Assert.Equal(new[] { "Open Hall", "Closed Hall" }, rows.Select(r => r.GuildName.text));
                Assert.Equal("By request", rows[1].JoinState.text);
                // 1/5: Closed Hall holds only its leader.
                Assert.Equal("1/5", rows[1].GuildMembers.text);

                Cooled();
                // Refind reloads the list with just the guild of that row. The row object left at
                // index 0 now holds Closed Hall, as the dialog text below confirms.
                rows[1].Refind();
                Assert.True(run.RunUntil(() => Rows<FindGuildElement>(find.Content).Length == 1));
                rows[0].JoinGuild();
                Ok("Send a request to join the guild Closed Hall?");
                // A by-request guild only receives a request, so the wait is on the leader's
                // request list, and the player stays without a guild.
                Assert.True(run.RunUntil(() => Post(run, "guildmembersrequests", closed.Hash)["Members"].AsArray().Count == 1));
                Assert.True(GuildsSystemMain.UIMain.NoGuild.activeSelf);

                Cooled();
                find.Input.text = "hall";
                find.FindGuildsRequest();
                Assert.True(run.RunUntil(() => Rows<FindGuildElement>(find.Content).Length == 2));
                FindGuildElement open = Rows<FindGuildElement>(find.Content)[0];
                Assert.Equal("Open Hall", open.GuildName.text);
                Assert.True(open.JoinButton.interactable);
                // Open Hall is joined at once, with no request step.
                open.JoinGuild();
                Ok("Join the guild Open Hall?");
                Assert.True(run.RunUntil(() => GuildsSystemMain.UIMain.CurrentGuild.activeSelf));
                Assert.Equal("Open Hall", GuildsSystemMain.UIMain.MainInfo.GuildNameText.text);
                // Joining one guild removes the player's pending request to the other.
                Assert.Empty(Post(run, "guildmembersrequests", closed.Hash)["Members"].AsArray());
            }
        }

        [Fact]
        public void RankingPages()
        {
            using (var run = Town())
            {
                // Twelve leaders each donate i*100, so Guild 12 ranks first and Guild 1 last.
                for (int i = 1; i <= 12; i++)
                {
                    Other o = Leader(run, "Hero" + i, "Guild " + i);
                    Post(run, "guildsendcoins", o.Hash, new JsonObject { ["Coins"] = i * 100 });
                }
                Open(run);
                GuildsRanking ranking = GuildsSystemMain.GuildsRankingSection;
                ranking.GuildsRankingRequest();
                Assert.True(run.RunUntil(() => !ranking.LoadingObj.activeSelf));
                string[] Names() => Rows<FindGuildElement>(ranking.Content).Select(r => r.GuildName.text).ToArray();
                // A page holds ten rows, the highest first.
                Assert.Equal(10, Names().Length);
                Assert.Equal("Guild 12", Names()[0]);

                Cooled();
                ranking.NextPage();
                // Page 2 holds the two that are left.
                Assert.True(run.RunUntil(() => Names().Length == 2));
                Assert.Equal(new[] { "Guild 2", "Guild 1" }, Names());
                Assert.Equal("2", ranking.PageField.text);
                Assert.True(ranking.PrevPageButton.interactable);

                Cooled();
                ranking.PrevPage();
                Assert.True(run.RunUntil(() => Names().Length == 10));
                Assert.False(ranking.PrevPageButton.interactable);

                Cooled();
                ranking.PageField.text = "3";
                ranking.FieldChangePage();
                // Page 3 is past the end: the label shows and no row is left active.
                Assert.True(run.RunUntil(() => ranking.CantFindLabel.activeSelf));
                Assert.Empty(Names());
                // "0" is corrected to 1 at once, with no frame stepped.
                ranking.PageField.text = "0";
                ranking.FieldChangePage();
                Assert.Equal("1", ranking.PageField.text);
            }
        }

        [Fact]
        public void MembersVoteLeaveAndExpel()
        {
            using (var run = Town())
            {
                // Guild 1 gets three members in joining order: Aldric as leader, the player as
                // Tester, then Corwin.
                Other lead = Leader(run, "Aldric", "Silver Hand");
                Post(run, "guildjoin", MyHash, new JsonObject { ["GuildID"] = 1 });
                Other third = Hero(run, "Corwin");
                Post(run, "guildjoin", third.Hash, new JsonObject { ["GuildID"] = 1 });
                Open(run);
                GuildMembers members = GuildsSystemMain.GuildMembersSection;
                members.GuildMembersRequest();
                Assert.True(run.RunUntil(() => Rows<GuildMemberElement>(members.Content).Length == 3));
                GuildMemberElement[] rows = Rows<GuildMemberElement>(members.Content);
                Assert.Equal(new[] { "Aldric", "Tester", "Corwin" }, rows.Select(r => r.MemberName.text));
                // Positions are Roman numerals in list order. The leader's row has the star, the
                // player's own row the leave block, and another member's row the vote buttons.
                Assert.Equal(new[] { "I", "II", "III" }, rows.Select(r => r.PositionText.text));
                Assert.True(rows[0].LeaderStar.activeSelf);
                Assert.True(rows[1].LeaveBlock.activeSelf);
                Assert.True(rows[2].VoteButtonsCanvas.interactable);

                // Past the last page the label shows; a page back, the rows show without it, and
                // so they do when 1 is typed on the empty page.
                Cooled();
                members.NextPage();
                Assert.True(run.RunUntil(() => members.CantFindLabel.activeSelf));
                Cooled();
                members.PrevPage();
                Assert.True(run.RunUntil(() => Rows<GuildMemberElement>(members.Content).Length == 3));
                Assert.False(members.CantFindLabel.activeSelf);
                Cooled();
                members.NextPage();
                Assert.True(run.RunUntil(() => members.CantFindLabel.activeSelf));
                Cooled();
                members.PageField.text = "1";
                members.FieldChangePage();
                Assert.True(run.RunUntil(() => Rows<GuildMemberElement>(members.Content).Length == 3));
                // Typing 1 on the empty page sets the page back to 1.
                Assert.Equal(1, members.page);

                // The vote is cast on Corwin's row, and the leader's member list on the server
                // shows the count at the same index 2.
                rows[2].VoteForKick(1);
                Assert.True(run.RunUntil(() => rows[2].VotesForKick == 1));
                Assert.Equal(1, (int)Post(run, "guildmembers", lead.Hash)["Members"][2]["VotesForKick"]);

                // Leaving goes through the dialog; afterwards the client shows no guild and
                // getguild answers 3.
                rows[1].LeaveGuild();
                Ok("Leave the guild Silver Hand?");
                Assert.True(run.RunUntil(() => GuildsSystemMain.UIMain.NoGuild.activeSelf));
                Assert.Equal(3, (int)Guild(run, MyHash)["ResponseCode"]);

                // Now the player leads a guild of their own and expels a member.
                Post(run, "guildcreate", MyHash, new JsonObject { ["name"] = "Night Owls" });
                Other fourth = Hero(run, "Dara");
                // The player's new guild is id 2 because Silver Hand was made first in this run.
                Post(run, "guildjoin", fourth.Hash, new JsonObject { ["GuildID"] = 2 });
                Open(run);
                members.GuildMembersRequest();
                Assert.True(run.RunUntil(() => Rows<GuildMemberElement>(members.Content).Length == 2));
                GuildMemberElement dara = Rows<GuildMemberElement>(members.Content)[1];
                Assert.Equal("Dara", dara.MemberName.text);
                // As leader, the player sees the expel block on another member's row.
                Assert.True(dara.ExpelBlock.activeSelf);
                dara.ExpelFromGuild();
                Ok("Expel Dara from the guild?");
                // The expelled row drops out of the list, and Dara has no guild on the server.
                Assert.True(run.RunUntil(() => Rows<GuildMemberElement>(members.Content).Length == 1));
                Assert.Equal(3, (int)Guild(run, fourth.Hash)["ResponseCode"]);
            }
        }

        [Fact]
        public void JoinRequestsAcceptedAndTurnedDown()
        {
            using (var run = Town())
            {
                // The player leads a by-request guild, so both joins below turn into requests.
                Post(run, "guildcreate", MyHash, new JsonObject { ["name"] = "Night Owls" });
                Post(run, "guildsavesettings", MyHash, new JsonObject { ["Join"] = 1 });
                Other a = Hero(run, "Aldric"), b = Hero(run, "Brenna");
                Post(run, "guildjoin", a.Hash, new JsonObject { ["GuildID"] = 1 });
                Post(run, "guildjoin", b.Hash, new JsonObject { ["GuildID"] = 1 });
                Open(run);
                // The leader of a by-request guild sees the requests entry.
                Assert.True(GuildsSystemMain.UIMain.MembersRequests.activeSelf);
                GuildMembersRequests requests = GuildsSystemMain.MembersRequestSection;
                requests.GuildMembersRequest();
                Assert.True(run.RunUntil(() => Rows<GuildMemberElement>(requests.Content).Length == 2));
                GuildMemberElement[] rows = Rows<GuildMemberElement>(requests.Content);
                Assert.Equal(new[] { "Aldric", "Brenna" }, rows.Select(r => r.MemberName.text));

                rows[0].AcceptToGuild(true);
                // An accepted row is hidden at once, before the server answers; the wait is on
                // Aldric having a guild.
                Assert.False(rows[0].gameObject.activeSelf);
                Assert.True(run.RunUntil(() => (int)Guild(run, a.Hash)["ResponseCode"] == 0));
                rows[1].AcceptToGuild(false);
                // Turning Brenna down straight after the accept is ignored, because the cooldown
                // started by the accept is still running, so the row stays.
                Assert.True(rows[1].gameObject.activeSelf);
                Cooled();
                rows[1].AcceptToGuild(false);
                // After Cooled the same tap goes through and hides the row. The server's request
                // list ends empty, and Brenna has no guild.
                Assert.False(rows[1].gameObject.activeSelf);
                Assert.True(run.RunUntil(() => Post(run, "guildmembersrequests", MyHash)["Members"].AsArray().Count == 0));
                Assert.Equal(3, (int)Guild(run, b.Hash)["ResponseCode"]);

                Cooled();
                requests.NextPage();
                Assert.True(run.RunUntil(() => requests.CantFindLabel.activeSelf));
                // Page 2 is past the end; the field still shows 2.
                Assert.Equal("2", requests.PageField.text);

                // A cleared page field goes to page 1.
                Cooled();
                requests.PageField.text = "";
                requests.FieldChangePage();
                Assert.Equal("1", requests.PageField.text);
                Assert.Equal(1, requests.page);
            }
        }

        static GuildImprove Donate(GameRun run, int coins)
        {
            // Gives the player 100000 coins and a new guild of their own, opens the improve
            // section at 0/100 and sends the amount. It returns once the client's coins have
            // dropped. The amount is in hundreds: 150 takes 15000 coins and 50 takes 5000.
            Coins = 100000;
            Post(run, "guildcreate", MyHash, new JsonObject { ["name"] = "Night Owls" });
            Open(run);
            GuildImprove improve = GuildsSystemMain.GuildImproveSection;
            improve.ImproveDataRequest();
            Assert.True(run.RunUntil(() => !improve.LoadingObj.activeSelf));
            Assert.Equal("0/100", improve.Indicator.text);
            improve.CoinsInput.text = coins.ToString();
            improve.SendNewCoins();
            Assert.True(run.RunUntil(() => Coins < 100000));
            return improve;
        }

        [Fact]
        public void DonateRaisesTreasuryAndLevel()
        {
            using (var run = Town())
            {
                GuildImprove improve = Donate(run, 150);
                Assert.Equal(85000, Coins);
                // More than the player has (850 hundreds) is cut to what they have.
                improve.CoinsInput.text = "2000";
                // CheckEnterCoins only cuts the field down; nothing is sent.
                improve.CheckEnterCoins();
                Assert.Equal("850", improve.CoinsInput.text);
                Assert.True(run.RunUntil(() => improve.Indicator.text == "50/200"));
                // 50 of 200 is a quarter, hence the fill of 0.25, and the guild has reached level
                // 2.
                Assert.Equal(0.25f, improve.Filler.fillAmount);
                Assert.Equal("2", GuildsSystemMain.UIMain.MainInfo.GuildLevelText.text);
                Assert.Equal(5000, (int)Guild(run, MyHash)["GuildCoins"]);
            }
        }

        [Fact]
        public void DonationRepeatedWithinCooldownSendsNothing()
        {
            // On a phone set to Finnish, which writes times with dots (19.06.49).
            GameRun.InCulture("fi-FI", RepeatedDonation);
        }

        static void RepeatedDonation()
        {
            // Runs inside InCulture, so every time the client writes or reads as text uses the
            // Finnish format.
            using (var run = Town())
            {
                // The first donation of 50 takes 5000 coins and puts 5000 in the guild.
                GuildImprove improve = Donate(run, 50);
                Assert.Equal(95000, Coins);
                improve.CoinsInput.text = "50";
                improve.SendNewCoins();
                // A second send right after falls within the donation cooldown. A second of frames
                // passes, neither coin count moves, and send stays off.
                run.RunUntil(() => false, 1f);
                Assert.Equal(95000, Coins);
                Assert.Equal(5000, (int)Guild(run, MyHash)["GuildCoins"]);
                Assert.False(improve.SendButton.interactable);
            }
        }

        [Fact]
        public void SettingsSwitchToRequestsAndSaveTheDescription()
        {
            using (var run = Town())
            {
                // Made through the server with a description; the new guild starts with joining
                // open.
                Post(run, "guildcreate", MyHash, new JsonObject { ["name"] = "Night Owls", ["desc"] = "Old words" });
                Open(run);
                GuildSettings settings = GuildsSystemMain.GuildSettingsUI;
                Assert.True(settings.gameObject.activeSelf);
                Assert.True(settings.JoiningOpen.isOn);
                Assert.Equal("Old words", settings.DescInput.text);

                // ChangeToggle(false) switches to by-request, and the two toggles stay exclusive.
                settings.ChangeToggle(false);
                Assert.True(settings.JoiningRequest.isOn && !settings.JoiningOpen.isOn);
                settings.DescInput.text = "New <i>words</i>";
                settings.SaveSettings();
                // Waits until the client's own copy of the guild shows Joining 1. The server then
                // holds joining 1 and the description without its italic tags, and Save is off
                // again.
                Assert.True(run.RunUntil(() => GuildsSystemMain.SystemInfo.CurrentGuild.Joining == 1));
                JsonObject g = Guild(run, MyHash);
                Assert.Equal(1, (int)g["Joining"]);
                Assert.Equal("New words", (string)g["Desc"]);
                Assert.False(settings.SaveButton.interactable);
            }
        }
    }
}
