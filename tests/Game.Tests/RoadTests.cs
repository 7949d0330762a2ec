using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AchievementsSystem;
using AchievementsSystem.Classes;
using AppSettings;
using BattleSystem;
using Characters;
using Characters.Enemy;
using Characters.Parameters;
using ClickerSystem;
using ClickerSystem.UI;
using Envorinments.Terrain;
using FatigueSystem;
using InventorySystem;
using SystemMessage;
using TimelapseSystem;
using TimelapseSystem.Bahaviors;
using TutorialSystem;
using UI.BackgroundReward;
using UI.EnemyInfo;
using UI.InSceneInfo.CharTopInfo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scene 3, the road: walking, enemies, spells, death, fatigue and the offline reward. Time on
    /// the road is simulated (EngineHost.Frame), so a trip of minutes takes a moment.
    /// </summary>
    public class RoadTests
    {
        static ParametersClass.Parameters Hero
        {
            get { return CharactersStorage.Instance.PlayerCharParams.CharParametes; }
        }

        static int Scene
        {
            get { return SceneManager.GetActiveScene().buildIndex; }
        }

        static EnemyMain.EnemyInfoClass Enemy
        {
            get { return EnemyMain.EnemyActiveObjectsPool.Values.SelectMany(list => list).FirstOrDefault(); }
        }

        /// <summary>
        /// A new hero on the road, as the app's first start leaves the road's statics. With
        /// tutorialDone the road is entered again with its tutorial finished (loot drops only then);
        /// area, when given, is the first town's list of enemies.
        /// </summary>
        static GameRun Road(bool tutorialDone = false, params int[] area)
        {
            AchievementsMain.CurrentPrefs = null;
            var run = new GameRun();
            run.NewHero();
            if (area.Length > 0)
            {
                SettingsGlobal.Instance.CitiesDictionary[1].EnemiesInArea = area.ToList();
            }
            if (tutorialDone)
            {
                PlayerPrefsLoader.SetInt("Tutorial_3", 63);
                run.GoTo(3);
            }
            return run;
        }

        /// <summary>
        /// Steps simulated time until cond holds; the player closes each tutorial panel that comes up.
        /// </summary>
        static bool Walk(Func<bool> cond, float seconds)
        {
            for (float t = 0f; t < seconds; t += 0.05f)
            {
                if (cond())
                {
                    return true;
                }
                if (TutorialSystemUpdater.Instance != null && TutorialSystemUpdater.Instance.StepBlock != null)
                {
                    TutorialSystemUpdater.Instance.CloseStep();
                }
                EngineHost.Frame(0.05f);
            }
            return cond();
        }

        static int Count(int item)
        {
            ParametersClass.Parameters.ServerItemClass held;
            return Hero.InventroryItems.TryGetValue(item, out held) ? held.ItemCount : 0;
        }

        static int Achievement(AchievementsPrefs.AcivementType type, int id = 0)
        {
            var found = AchievementsMain.CurrentPrefs.Acivements.FirstOrDefault(a => a.Type == type && a.ID == id);
            return found == null ? 0 : found.Value;
        }

        /// <summary>
        /// The rows' texts of the pop-ups shown over a character.
        /// </summary>
        static List<string> PopUps(GameObject character)
        {
            return character.GetComponentsInChildren<CharTopInfoUpdater>()
                .SelectMany(p => p.InfoElements.Select(e => e.Text)).ToList();
        }

        [Fact]
        public void HeroWalksTheRoadToTheNextTown()
        {
            using (var run = Road())
            {
                // Notifications off, the app starts again with the hero on the road.
                LocalOptions.LocalOptionsMain.LocalSettings.NotificationsToggle = false;
                LocalOptions.LocalOptionsMain.SavePrefs();
                run.Restart();
                run.Load(0);
                run.WaitForScene(3);
                // Strong enough to walk through the fights on the way.
                Hero.Strength = Hero.Stamina = 50;
                Hero.Health = 5000;
                Transform ground = UnityEngine.Object.FindObjectOfType<TerrainMovement>().transform;
                Assert.True(Walk(() => ground.childCount > 0, 1f));
                float tileX = ground.GetChild(0).position.x;
                int start = Hero.DistanceFromStart;

                Assert.True(Walk(() => Hero.DistanceFromStart != start, 30f));
                // MovementSpeed 40 over the 2 s between events.
                Assert.Equal(start + 20, Hero.DistanceFromStart);
                Assert.Equal(20, TimelapseInfoStorage.Instance.Storage["AllDistance"]);
                Assert.Equal(Hero.DistanceFromStart, Achievement(AchievementsPrefs.AcivementType.Distance));
                Assert.True(ground.GetChild(0).position.x < tileX);
                Assert.Equal(2, TimelapseUpdater.Instance.NextCity);

                Assert.True(Walk(() => Scene == 2, 300f));
                Assert.Equal(300, Hero.DistanceFromStart);

                // Out of that town the hero heads for the next one; the 100th step offers to go
                // back to the nearest town.
                run.GoTo(3);
                Assert.Equal(3, TimelapseUpdater.Instance.NextCity);
                Assert.True(Walk(() => Hero.DistanceFromStart > 300, 30f));
                Assert.Equal(3, Scene);
                EventBehaviorMain.ReturnCounter = 99;
                Assert.True(Walk(() => SystemMessageUpdater.Instance.Panel.activeSelf, 3f));
                Assert.Equal(TranslationEngine.Instance.Trans["System_Message_Text#5"], SystemMessageUpdater.Instance.Text.text);
                SystemMessageUpdater.Instance.Ok();
                Assert.True(Walk(() => Scene == 2, 3f));
                Assert.Equal(300, Hero.DistanceFromStart);

                // The next town closed, the hero walks on past it, and the ground (scrolling faster
                // here, a tile every 8 s) changes to the next town's type through a transition tile.
                SettingsGlobal.Instance.CitiesDictionary[3].IsAvailable = 0;
                SettingsGlobal.Instance.TerrainMovementSpeed = 5f;
                run.GoTo(3);
                Assert.True(Walk(() => Hero.DistanceFromStart > 800, 200f));
                Assert.Equal(3, Scene);
                var tiles = (System.Collections.IDictionary)typeof(TerrainMovement).GetField("TerrainList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                Assert.Contains(tiles.Keys.Cast<string>(), k => k.StartsWith("Terrains/Trans/Terrain1-2/"));
            }
        }

        [Fact]
        public void HeroMeetsAnEnemyKillsItAndIsPaid()
        {
            using (var run = Road(true, 1, 2))
            {
                foreach (var item in SettingsGlobal.Instance.ItemsList)
                {
                    item.DropChance = 100;
                }
                int coins = Hero.Coins;
                Assert.True(Walk(() => Enemy != null, 30f));
                var enemy = Enemy;
                var settings = SettingsGlobal.Instance.EnemyDictionary[enemy.ID];
                Assert.Equal(settings.EnemyPrefab + "(Clone)", enemy.Object.name);
                Assert.Same(enemy.Parameters, enemy.Object.GetComponent<EnemyParameters>().Parameters);
                Assert.True(EnemyInfoUI.Instance.Panel.activeSelf);
                Assert.Equal(TranslationEngine.Instance.Trans[settings.Parameters.Name], EnemyInfoUI.Instance.NameText.text);

                // The enemy strikes first, then the hero: each blow pops up over the one hit.
                Assert.True(Walk(() => PopUps(enemy.Object).Count > 0, 10f));
                Assert.Matches("^(-[1-3][0-9]|" + TranslationEngine.Instance.Trans["Battle_Miss"] + ")$", PopUps(enemy.Object)[0]);

                Assert.True(Walk(() => Enemy == null, 120f));
                Assert.Equal(EnemyUpdater.CharacterState.Death, enemy.Object.GetComponent<EnemyUpdater>().CurrentCharacterState);
                Assert.False(EnemyInfoUI.Instance.Panel.activeSelf);
                int paid = settings.Parameters.CharParametes.Coins;
                Assert.Equal(coins + paid, Hero.Coins);
                Assert.True(Hero.InventroryItems.ContainsKey(settings.Parameters.LootItems[0]));
                Assert.Contains("+" + paid / 100, PopUps(CharactersStorage.Instance.LocalPlayerObject));
                Assert.Equal(1, Achievement(AchievementsPrefs.AcivementType.Kills));
                Assert.Equal(1, Achievement(AchievementsPrefs.AcivementType.MonsterKill, enemy.ID));
                Assert.Equal(1, TimelapseInfoStorage.Instance.Storage["AllKills"]);
                Assert.Equal(paid / 100, TimelapseInfoStorage.Instance.Storage["AllCoins"]);
            }
        }

        [Fact]
        public void RareEnemyShowsItsLabelAndFlees()
        {
            using (var run = Road(true, 5))
            {
                // A Golem beaten once before weighs 10 - 1 in the draw, here against no other.
                AchievementsMain.AddAchiveValue(AchievementsPrefs.AcivementType.MonsterKill, 5, 1);
                // Sturdy enough to outlast the Golem's blows.
                Hero.Health = 1000;
                int coins = Hero.Coins;
                Assert.True(Walk(() => Enemy != null, 30f));
                var enemy = Enemy;
                Assert.True(RareLabel.Instance.gameObject.activeSelf);
                // Golem: 10000 health gives it two turns before it runs.
                Assert.Equal(2, EventBehaviorMain.EnemyRunCounter);
                Assert.True(Walk(() => Enemy == null, 10f));
                Assert.Equal(EnemyUpdater.CharacterState.Escape, enemy.Object.GetComponent<EnemyUpdater>().CurrentCharacterState);
                Assert.Equal(coins, Hero.Coins);
                Assert.False(TimelapseInfoStorage.Instance.Storage.ContainsKey("AllKills"));
                Assert.True(Walk(() => EventBehaviorMain.CurrentCharacterState == EventBehaviorMain.CharacterState.Walking, 3f));
                Assert.False(RareLabel.Instance.gameObject.activeSelf);

                // The next enemy strikes with its own animator, not the one that fled.
                SettingsGlobal.Instance.CitiesDictionary[1].EnemiesInArea = new List<int> { 1 };
                Assert.True(Walk(() => Enemy != null, 30f));
                var next = Enemy.Object.GetComponent<EnemyUpdater>().AnimatorEventsScript.Anim[0];
                Assert.True(Walk(() => next.GetBool("Punch"), 10f));
            }
        }

        [Fact]
        public void SpellsKillTheEnemyAndThePanelRestores()
        {
            using (var run = Road(true, 1))
            {
                // Without a potion the button only flashes red.
                Hero.Health = 40;
                ElementsPanel.Instance.RestoreHealth();
                Assert.Equal(40, Hero.Health);
                Assert.Equal(Color.red, ElementsPanel.Instance.HealthPotionLight.color);
                Hero.Health = 100;

                Assert.True(Walk(() => Enemy != null, 30f));
                EngineHost.Frame(0.05f);
                var enemy = Enemy;
                var clicker = UnityEngine.Object.FindObjectOfType<ClickerSystemUpdater>();
                ElementsPanel.Instance.SelectElement("thunder");
                Assert.True(ElementsPanel.Instance.ThunderSelectLight.enabled);
                Assert.False(ElementsPanel.Instance.FireSelectLight.enabled);

                // A tap 100 to the right of the camera puts the strike at x 2, never below y 5.
                int health = enemy.Parameters.CharParametes.Health;
                clicker.OnPointerClick(new PointerEventData(new Vector2(100f, 0f)));
                Assert.Equal(new Vector3(2f, 5f, 0f), clicker.ClickerEffectPointer.localPosition);
                Assert.Equal(health - 5, enemy.Parameters.CharParametes.Health);
                Assert.Equal(0.95f, ClickerSystemMain.ElementsCharge.Thunder, 3);
                Assert.Contains("-5", PopUps(enemy.Object));
                // With the camera moved on 4, the next strike is placed 4 further too.
                EngineHost.Frame(0.02f);
                clicker.GameCamera.position = new Vector3(4f, 0f, 0f);
                clicker.OnPointerClick(new PointerEventData(new Vector2(100f, 0f)));
                Assert.Equal(new Vector3(6f, 5f, 0f), clicker.ClickerEffectPointer.localPosition);

                // Casting on until it dies pays as a blow does, and the hero walks on.
                int coins = Hero.Coins;
                while (Enemy != null)
                {
                    clicker.StaticClick();
                }
                Assert.Equal(coins + SettingsGlobal.Instance.EnemyDictionary[1].Parameters.CharParametes.Coins, Hero.Coins);
                Assert.True(Walk(() => EventBehaviorMain.CurrentCharacterState == EventBehaviorMain.CharacterState.Walking, 3f));
                // The steps after the kill move the hero on, with no enemy met at once.
                int distance = Hero.DistanceFromStart;
                Assert.True(Walk(() => Hero.DistanceFromStart > distance, 5f));
                Assert.Null(Enemy);

                // One mana refills every charge; a potion heals to full; a stamina potion rests.
                int mana = Hero.Mana;
                ElementsPanel.Instance.RestoreCharge();
                Assert.Equal(mana - 1, Hero.Mana);
                Assert.Equal(1f, ClickerSystemMain.ElementsCharge.Thunder);

                EngineHost.Frame(0.05f);
                Hero.Health = 40;
                int potions = Count(11);
                InventoryMain.AddItem(11, 1);
                ElementsPanel.Instance.RestoreHealth();
                Assert.Equal(100, Hero.Health);
                Assert.Equal(potions, Count(11));

                var fatigue = UnityEngine.Object.FindObjectOfType<fs_UI>();
                Walk(() => false, 2f);
                Assert.NotEqual("0/300", fatigue.FSText.text);
                EngineHost.Frame(0.05f);
                potions = Count(27);
                InventoryMain.AddItem(27, 1);
                ElementsPanel.Instance.RestoreStamina();
                EngineHost.Frame(0.01f);
                Assert.Equal("0/300", fatigue.FSText.text);
                Assert.Equal(potions, Count(27));
            }
        }

        [Fact]
        public void SpellDamageFollowsTheEnemysElementResistance()
        {
            using (var run = Road(true, 1))
            {
                // Slime: thunder 0, blizzard 25, fire -25 against a base of 5.
                Assert.True(Walk(() => Enemy != null, 30f));
                var enemy = Enemy;
                var clicker = UnityEngine.Object.FindObjectOfType<ClickerSystemUpdater>();
                var expected = new Dictionary<string, int> { { "thunder", 5 }, { "blizzard", 4 }, { "fire", 6 } };
                foreach (var cast in expected)
                {
                    ElementsPanel.Instance.SelectElement(cast.Key);
                    int health = enemy.Parameters.CharParametes.Health;
                    clicker.StaticClick();
                    Assert.Equal(health - cast.Value, enemy.Parameters.CharParametes.Health);
                }
            }
        }

        [Fact]
        public void HeroDiesAndRespawnsInTheNearestTown()
        {
            using (var run = Road(true, 2))
            {
                Hero.Health = 1;
                int fails = BonusesTipUpdater.FailCounter;
                Assert.True(Walk(() => LoseLabel.Instance.gameObject.activeSelf, 60f));
                Assert.Equal(EventBehaviorMain.CharacterState.Death, EventBehaviorMain.CurrentCharacterState);
                // The respawn waits 5 s of the clock, then for the cover over the scene.
                bool covered = false;
                Assert.True(run.RunUntil(() => (covered |= SceneOverlaper.FullOverlap) && Scene == 2, 15f));
                Assert.Equal(0, Hero.DistanceFromStart);
                Assert.Equal(fails + 1, BonusesTipUpdater.FailCounter);
                Assert.Equal(EventBehaviorMain.CharacterState.Walking, EventBehaviorMain.CurrentCharacterState);
                Assert.Empty(EnemyMain.EnemyActiveObjectsPool);
            }
        }

        [Fact]
        public void TiredHeroGoesBackToTown()
        {
            using (var run = Road())
            {
                Hero.Strength = Hero.Stamina = 50;
                Hero.Health = 5000;
                UnityEngine.Object.FindObjectOfType<fs_UI>().EndTimer = 20f;
                Assert.True(Walk(() => TiredLabel.Instance.gameObject.activeSelf, 60f));
                Assert.Equal(0, Hero.Health);
                // The fatigue tutorial has come up (past 75% of the limit).
                var step = TutorialSystemUpdater.Instance.Steps[5];
                Assert.True(step.StepReady || step.StepComplete);
                Assert.True(Walk(() => Scene == 2, 8f));
                // Rested in town, the hero can take the road again.
                Hero.Health = 5000;
                run.GoTo(3);
                int distance = Hero.DistanceFromStart;
                Assert.True(Walk(() => Hero.DistanceFromStart > distance, 12f));
            }
        }

        [Fact]
        public void TimeAwayIsPaidOnTheNextStart()
        {
            using (var run = Road())
            {
                int coins = Hero.Coins;
                PlayerPrefsLoader.SetString("LastEventOccured", DateTime.UtcNow.AddHours(-2).ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
                run.Restart();
                run.Load(0);
                run.WaitForScene(3);
                var reward = BackgroundRewardUpdater.Instance;
                Walk(() => false, 0.5f);
                Assert.Equal(1f, reward.Canvas.alpha);
                Assert.True(Hero.Coins > coins);
                Assert.Equal("+" + (Hero.Coins - coins) / 100, reward.CoinsText.text);
                var rows = reward.Content.GetComponentsInChildren<Text>().Where(t => t.gameObject.activeSelf).ToList();
                Assert.NotEmpty(rows);
                Assert.All(rows, r => Assert.Matches("^(Slime|Grey Wolf): \\d+$", r.text));
                reward.Close();
                Walk(() => false, 0.5f);
                Assert.Equal(0f, reward.Canvas.alpha);
            }
        }

        static ParametersClass Fighter(int strength, int luck = 1, int dexterity = 1, int stamina = 1)
        {
            var p = new ParametersClass();
            p.CharParametes.Strength = strength;
            p.CharParametes.Luck = luck;
            p.CharParametes.Dexterity = dexterity;
            p.CharParametes.Stamina = stamina;
            p.CharParametes.Health = 1000000;
            return p;
        }

        static GameRun Settings()
        {
            var run = new GameRun();
            run.Load(0);
            Assert.True(run.RunUntil(() => Scene == 1));
            return run;
        }

        [Fact]
        public void PunchHitsBetweenTenAndNinetyFivePercent()
        {
            using (var run = Settings())
            {
                // 80% plus 5 a point of luck over dexterity, held within 10..95.
                foreach (var (luck, dexterity, chance) in new[] { (100, 1, 0.95), (4, 2, 0.90), (1, 100, 0.10) })
                {
                    var attacker = Fighter(1, luck: luck);
                    var defender = Fighter(1, dexterity: dexterity);
                    int hits = Enumerable.Range(0, 4000).Count(i => BattleSystemPuncher.Punch(attacker, defender).HitSuccess);
                    Assert.InRange(hits / 4000.0, chance - 0.03, chance + 0.03);
                }
            }
        }

        [Fact]
        public void PunchDamageFollowsStrengthRollCriticalAndItems()
        {
            using (var run = Settings())
            {
                // Strength 20 x StrengthModify 10 = 200, plus 2 per point of a 1..100 roll; a
                // critical adds 1% of that per point of its own roll, which is at most 95.
                var attacker = Fighter(20);
                var defender = Fighter(1);
                int crits = 0;
                for (int i = 0; i < 500; i++)
                {
                    int before = defender.CharParametes.Health;
                    var blow = BattleSystemPuncher.Punch(attacker, defender);
                    Assert.Equal(before - blow.Damage, defender.CharParametes.Health);
                    if (!blow.HitSuccess)
                    {
                        Assert.Equal(0, blow.Damage);
                        continue;
                    }
                    crits += blow.CriticalSuccess ? 1 : 0;
                    Assert.InRange(blow.Damage, 202, blow.CriticalSuccess ? 400 + 4 * 95 : 400);
                }
                Assert.InRange(crits, 1, 499);

                // Under 100 the roll adds its percent too: strength 1 hits for 10 to 20 (crits
                // aside). An equipped item's strength counts (item 13: +5), as does the undead
                // flag (1..5).
                var weak = Fighter(1, luck: 100);
                var blows = Enumerable.Range(0, 50).Select(i => BattleSystemPuncher.Punch(weak, defender)).Where(b => b.HitSuccess && !b.CriticalSuccess).ToList();
                Assert.All(blows, b => Assert.InRange(b.Damage, 10, 20));
                Assert.Contains(blows, b => b.Damage > 10);
                weak.CharParametes.Equipment.Weapon = 13;
                Assert.All(Enumerable.Range(0, 50).Select(i => BattleSystemPuncher.Punch(weak, defender)).Where(b => b.HitSuccess && !b.CriticalSuccess), b => Assert.InRange(b.Damage, 60, 120));
                Assert.All(Enumerable.Range(0, 50).Select(i => BattleSystemPuncher.Punch(attacker, defender, true)).Where(b => b.HitSuccess), b => Assert.InRange(b.Damage, 1, 5));

                defender.CharParametes.Health = 5;
                Assert.Contains(Enumerable.Range(0, 50).Select(i => BattleSystemPuncher.Punch(attacker, defender)), b => b.TargetDeath);
            }
        }
    }
}
