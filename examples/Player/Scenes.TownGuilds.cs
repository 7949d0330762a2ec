// The town's guild window (scene 2): GuildsUIMain and the sections it switches on and off, each
// section the GameObject that holds its component; the lists copy an inactive row template.
// The window stays open: `call GuildsUIMain.RequestGuildInfo` is the tap that opens it.
using GuildsSystem.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void TownGuilds()
        {
            GameObject Node(string name, Transform parent)
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                return go;
            }
            T Part<T>(string name, Transform parent) where T : Component
            {
                return Node(name, parent).AddComponent<T>();
            }
            // A list's row: inactive, so a copy wakes only once its fields are filled and it is shown.
            GameObject Row<T>(string name, Transform list) where T : Component
            {
                var row = Part<T>(name, list).gameObject;
                row.SetActive(false);
                return row;
            }
            // A paginator opens on page 1, with no page before it.
            InputField PageField(Transform list, out Button prevPage)
            {
                prevPage = Part<Button>("PrevPageButton", list);
                prevPage.interactable = false;
                var field = Part<InputField>("PageField", list);
                field.text = "1";
                return field;
            }

            var main = Add<GuildsUIMain>("Guilds");
            Transform window = main.transform;
            main.NoGuild = Node("NoGuild", window);
            main.CurrentGuild = Node("CurrentGuild", window);

            var donate = Part<GuildImprove>("DonateForGuild", window);
            donate.CoinsInput = Part<InputField>("CoinsInput", donate.transform);
            donate.CoinsInput.text = "0";
            main.DonateForGuild = donate.gameObject;

            var members = Part<GuildMembers>("GuildMembers", window);
            members.Prefab = Row<GuildMemberElement>("MemberRow", members.transform);
            members.PageField = PageField(members.transform, out members.PrevPageButton);
            main.GuildMembers = members.gameObject;

            var requests = Part<GuildMembersRequests>("MembersRequests", window);
            requests.Prefab = Row<GuildMemberElement>("RequestRow", requests.transform);
            requests.PageField = PageField(requests.transform, out requests.PrevPageButton);
            main.MembersRequests = requests.gameObject;

            var find = Part<FindGuild>("FindGuild", window);
            find.Prefab = Row<FindGuildElement>("GuildRow", find.transform);
            main.FindGuild = find.gameObject;

            var ranking = Part<GuildsRanking>("GuildRating", window);
            ranking.Prefab = Row<FindGuildElement>("GuildRow", ranking.transform);
            ranking.PageField = PageField(ranking.transform, out ranking.PrevPageButton);
            main.GuildRating = ranking.gameObject;

            var create = Part<GuildCreatNew>("CreateGuild", window);
            // How many logo fronts and backs there are ("GuildLogoElems/f_N", "b_N").
            create.IconControlls.FImageCount = 10;
            create.IconControlls.BImageCount = 10;
            main.CreateGuild = create.gameObject;

            main.GuildSettings = Part<GuildSettings>("GuildSettings", window).gameObject;
        }
    }
}
