// Scenes 5 and 6: the arena lobby (ArenaMainSceneScript with the Arena/UI windows) and the arena
// fight (GameSceneScript in arena mode, whose TimelapseUpdater runs the arena turns).
using Arena.UI;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static partial void ArenaLobbyScene()
        {
            TutorialAudio();
            // The rewarded-ad panel: ShowTicketsAds reports to it, and its Start loads the ad quota.
            Add<ADS.UI.ADSUIUpdater>("ADS");

            var lobby = Add<ArenaMainSceneScript>("Arena");
            lobby.OpponentsContent = Child(lobby, "Opponents", true).transform;
            // The row template lives inside the list, inactive; LoadData clones it once an opponent.
            lobby.OpponentsPrefab = Child(lobby.OpponentsContent, "Opponent", false).AddComponent<OpponentElement>();

            // One row a league: getarena sends the rewards of leagues I to VII.
            var rewards = Add<LeagueRewards>("LeagueRewards");
            rewards.Canvas = Closed(rewards, out rewards.Trans);
            for (int i = 0; i < 7; i++)
                rewards.Elements.Add(new LeagueRewards.ElementsClass());

            var newLeague = Add<NewLeagueWindow>("NewLeague");
            newLeague.Canvas = Closed(newLeague, out newLeague.Trans);
            var seasonEnd = Add<SeasonEndWin>("SeasonEnd");
            seasonEnd.Canvas = Closed(seasonEnd, out seasonEnd.Trans);
            seasonEnd.Description = Label(seasonEnd, "Description", "The season is over. Your league: %league%.");
            var searching = Add<SearchingWindow>("Searching");
            searching.Canvas = Closed(searching, out searching.Trans);
            searching.Label = Label(searching, "Label", TranslationEngine.Instance.Trans["UI_Label_SearchingOpponents"]);
            var noTickets = Add<NoTicketsWin>("NoTickets");
            noTickets.Canvas = Closed(noTickets, out noTickets.Trans);
        }

        static partial void ArenaFightScene()
        {
            TutorialAudio();
            Add<GameSceneScript>("Game").IsArena = true;
            Add<TimelapseSystem.TimelapseUpdater>("Timelapse");
            Add<UI.EnemyInfo.EnemyInfoUI>("EnemyInfo");
            Add<SceneOverlaper>("SceneOverlaper");
            Add<WinnerLabel>("WinnerLabel");
            Add<LoseLabel>("LoseLabel");
            Add<TiredLabel>("TiredLabel");
            Add<ClickerSystem.ClickerSystemUpdater>("Clicker");
            Add<ClickerSystem.UI.ElementsPanel>("ElementsPanel");
        }

        /// <summary>
        /// What the arena and tower scenes hold besides the hero: the scene's tutorial, the saved
        /// options and the sound sources (LocalOptionsMain loads the options before AudioController
        /// reads them).
        /// </summary>
        static void TutorialAudio()
        {
            Add<TutorialSystem.TutorialSystemUpdater>("Tutorial");
            Add<LocalOptions.LocalOptionsMain>("LocalOptions");
            SoundSources();
        }

        /// <summary>
        /// A pop-up window as the editor leaves it closed: shrunk to nothing, its CanvasGroup see-through.
        /// </summary>
        static CanvasGroup Closed(Component window, out Transform trans)
        {
            trans = window.transform;
            trans.localScale = Vector3.zero;
            var canvas = window.gameObject.AddComponent<CanvasGroup>();
            canvas.alpha = 0f;
            return canvas;
        }

        /// <summary>
        /// A child Text of the window holding the text set in the editor.
        /// </summary>
        static UnityEngine.UI.Text Label(Component window, string name, string text)
        {
            var label = Child(window, name, true).AddComponent<UnityEngine.UI.Text>();
            label.text = text;
            return label;
        }
    }
}
