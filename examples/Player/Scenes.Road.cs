// Scene 3: the road. The scene script with the road's clock (TimelapseUpdater, TimelapseMain and
// the trip totals), the scrolling ground and dead enemies, the tap plane and the spell panel, the
// fatigue timer, the banners, the scene cover, the enemy panel, the rewarded-ads panel, the offline
// reward window and the road's tutorial. The hero and the enemies come from their prefabs
// (Resources Player/, Enemy/).
using ClickerSystem;
using ClickerSystem.UI;
using Envorinments.Terrain;
using Environments;
using FatigueSystem;
using LocalOptions;
using TimelapseSystem;
using TutorialSystem;
using UI.BackgroundReward;
using UI.EnemyInfo;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RoadScene()
        {
            var game = Add<GameSceneScript>("GameScene");
            game.IsArena = false;
            game.gameObject.AddComponent<LocalOptionsMain>();
            SoundSources();
            game.gameObject.AddComponent<TimelapseUpdater>();
            game.gameObject.AddComponent<TimelapseMain>();
            game.gameObject.AddComponent<TimelapseInfoStorage>();
            game.gameObject.AddComponent<DeathCharactersMovement>();
            Add<TerrainMovement>("Terrain");
            Add<TutorialSystemUpdater>("Tutorial");

            Add<ClickerSystemUpdater>("ClickPlane");
            Add<ElementsPanel>("ElementsPanel");
            // Seconds on the road before the hero is too tired to go on; each fight adds 10.
            Add<fs_UI>("Fatigue").EndTimer = 300f;

            Add<LoseLabel>("LoseLabel");
            Add<RareLabel>("RareLabel");
            Add<TiredLabel>("TiredLabel");
            Add<SceneOverlaper>("SceneOverlaper").OverlapTime = 1f;
            Add<EnemyInfoUI>("EnemyInfo");
            // The rewarded-ads panel as in the town: its Start loads the ads data, whose speed
            // and coin bonuses act on the road.
            AdsPanel();

            // The offline reward window: its rows are clones of an inactive template in Content.
            var reward = Add<BackgroundRewardUpdater>("BackgroundReward");
            reward.Trans = reward.transform;
            reward.Canvas = reward.gameObject.AddComponent<CanvasGroup>();
            reward.Content = Child(reward, "Content", true).transform;
            var row = Child(reward.Content, "Row", false);
            reward.ElementPrefab = row.AddComponent<Text>();
        }
    }
}
