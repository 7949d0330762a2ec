/*
 * Runs the hero's road as a turn-based state machine: each EventOccured call advances
 * CurrentCharacterState by one step, whether walking, rolling an encounter, trading one blow or
 * waiting to respawn. Walking either moves the hero by a fixed distance, stops at a town, or
 * spawns a monster (or an arena opponent) into EnemyMain's active pool. Fighting then pulls a foe
 * from that pool. The static TicTac flag alternates between the player's strike and the enemy's
 * strike. Kills, rare-enemy flight, deaths and arena wins each route to Escape, Death or Wait, and
 * EventOccured resolves the last two through the scene overlay and respawn.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace TimelapseSystem.Bahaviors
{
	/// <summary>
	/// All state is static and shared between calls, so the class is driven only through
	/// EventOccured and ReturnToTheCity, one turn per call.
	/// </summary>
	public class EventBehaviorMain
	{
		/// <summary>
		/// The road's event states; Walking is the start value.
		/// </summary>
		public enum CharacterState
		{
			Walking,
			Fighting,
			/// <summary>
			/// Set by a walking, arena or fighting turn when the hero's health is gone;
			/// EventOccured stays here, replaying the death animation, until respawn is allowed.
			/// </summary>
			Death,
			/// <summary>
			/// Reached after a kill or a rare enemy's flight outside the arena; the next call turns
			/// it into Walking through DefaultWaitBehavior.
			/// </summary>
			Escape,
			/// <summary>
			/// Only entered after an arena win; EventOccured holds it until ArenaWinTimer is more
			/// than 5 seconds old and the overlay fully covers the scene.
			/// </summary>
			Wait,
			Strafing,
			// A spell kill (ClickerSystemMain) ends the fight as a blow's kill does: through
			// Escape, so the next turn walks on.
			CompleteWithAutoContinue = Escape
		}

		/// <summary>
		/// Public so other systems can read or reset it; ReturnToTheCity forces it back to Walking.
		/// </summary>
		public static CharacterState CurrentCharacterState = CharacterState.Walking;
		/// <summary>
		/// True means the player strikes on the next fighting turn, false means the enemy does.
		/// Starting a fight sets it false, so the enemy always opens, and each strike flips it.
		/// </summary>
		private static bool TicTac = true;
		/// <summary>
		/// Holds the chosen opponent's name, or the literal "false" when no enemy could be spawned.
		/// </summary>
		private static string EnemyString = "true";

		/// <summary>
		/// Cached lazily from the local player object at each point of use, because the player
		/// object can only be looked up once the scene has it.
		/// </summary>
		private static Characters.Actions.PlayerCharacterAnimatorEvents PlayerAnimatorEvents = null;
		/// <summary>
		/// Cached for the current fight only; it is set to null after a kill or a flight so the
		/// next fight looks up its own enemy's animator.
		/// </summary>
		private static Characters.Actions.PlayerCharacterAnimatorEvents EnemyAnimatorEvents = null;

		/// <summary>
		/// True only for the first EventOccured call, which lets a saved Death or Wait state
		/// respawn at once without waiting 5 seconds or for the overlay.
		/// </summary>
		private static bool FirstLoad = true;

		/// <summary>
		/// MinValue means no arena round has started. The first arena turn stamps it, and a respawn
		/// clears it again.
		/// </summary>
		private static DateTime StartArenaTimer = DateTime.MinValue;
		/// <summary>
		/// Stamped on an arena win; the Wait state respawns once it is more than 5 seconds old.
		/// </summary>
		private static DateTime ArenaWinTimer = DateTime.MinValue;

		/// <summary>
		/// Counts walking turns; on reaching 100 it resets and offers a message whose callback is
		/// ReturnToTheCity.
		/// </summary>
		public static int ReturnCounter = 0;
		/// <summary>
		/// Enemy turns left before a rare enemy flees, set to its health divided by 5000 when it
		/// spawns; for example, 23000 health gives 4 fighting turns.
		/// </summary>
		public static int EnemyRunCounter = 0;

		/// <summary>
		/// Walking steps since the last fight. An encounter can only be rolled once it exceeds 3,
		/// and is forced at 5.
		/// </summary>
		private static int WalkEventsCount = 0;

		/// <summary>
		/// Cumulative weight ranges, one per area enemy in EnemiesInArea order, where x is
		/// inclusive and y exclusive; they are rebuilt on every SelectEnemyForFight call.
		/// </summary>
		private static List<Vector2> EnemyGraduation = new List<Vector2> ();

		/// <summary>
		/// Popup icon and text lines shown over the player and over the enemy; the four lists are
		/// cleared at the start of every fighting turn and filled in parallel.
		/// </summary>
		private static List<string> MessageCharIcon = new List<string> ();
		private static List<string> MessageCharText = new List<string> ();

		private static List<string> MessageEnemyIcon = new List<string> ();
		private static List<string> MessageEnemyText = new List<string> ();

		/// <summary>
		/// Once per turn, the current state picks the behaviour that returns the next state. Death
		/// and Wait are then handled in the same call, so a turn that ends in Death starts its
		/// respawn check at once. Parameters are saved at the end of every call, whatever the
		/// state.
		/// </summary>
		public static void EventOccured (bool IsArena = false)
		{
			// Only one behaviour runs per call; Death and Wait have no behaviour here and are left
			// for the blocks below.
			if (CurrentCharacterState == CharacterState.Walking) {
				if (IsArena) {
					CurrentCharacterState = ArenaBattleBehavior ();
				} else {
					CurrentCharacterState = DefaultWalkingBehavior ();
				}
			} else if (CurrentCharacterState == CharacterState.Fighting) {
				CurrentCharacterState = DefaultFightingBehavior (IsArena);
			} else if (CurrentCharacterState == CharacterState.Escape) {
				// Escape is turned straight into Walking, so the step after a kill is a plain
				// walking turn.
				CurrentCharacterState = DefaultWaitBehavior (IsArena);
			}

			// SceneOverlaper.Overlap(true) is called on every turn once the 5 seconds pass.
			// Respawn only happens on a turn where FullOverlap is already true, unless this is the
			// first load.
			if (CurrentCharacterState == CharacterState.Death) {
				if (PlayerAnimatorEvents == null) {
					PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
				}
				PlayerAnimatorEvents.Death ();

				// CharacterDeath is stamped when the hero dies, so this counts the seconds since
				// that death.
				TimeSpan TS = DateTime.UtcNow.Subtract (Characters.CharactersStorage.Instance.PlayerCharParams.CharacterDeath);

				if (TS.TotalSeconds > 5f || FirstLoad) {
					SceneOverlaper.Overlap (true);
					if (SceneOverlaper.FullOverlap || FirstLoad) {
						EventBehaviorCharRespawn.Respawn (IsArena);
						StartArenaTimer = DateTime.MinValue;
					}
				}

			}

			// The same delayed respawn as Death, timed from the arena win instead of the death.
			if (CurrentCharacterState == CharacterState.Wait) {
				TimeSpan TS = DateTime.UtcNow.Subtract (ArenaWinTimer);

				if (TS.TotalSeconds > 5f || FirstLoad) {
					SceneOverlaper.Overlap (true);
					if (SceneOverlaper.FullOverlap || FirstLoad) {
						EventBehaviorCharRespawn.Respawn (IsArena);
						StartArenaTimer = DateTime.MinValue;
					}
				}
			}

			// Cleared after the first turn whatever the state, so only a state restored at
			// start-up skips the respawn delay.
			FirstLoad = false;

			Characters.CharactersStorage.SaveLocalCharParameters (false);
		}

		/// <summary>
		/// A walking turn takes one of these paths, in order: a blocked tutorial, the hero's death,
		/// arrival at the target town, the start of a fight, or a step of movement. The early
		/// returns do not move the hero.
		/// </summary>
		public static CharacterState DefaultWalkingBehavior ()
		{	
			// Without the tutorial updater, or while a tutorial step blocks play, the hero stands
			// still and nothing is counted.
			if (TutorialSystem.TutorialSystemUpdater.Instance == null) {
				return CharacterState.Walking;
			}

			if (TutorialSystem.TutorialSystemUpdater.Instance.StepBlock != null) {
				return CharacterState.Walking;
			}

			// Steps[0] is marked by the first walking turn that gets past the tutorial checks.
			if(!TutorialSystem.TutorialSystemUpdater.Instance.Steps[0].StepComplete){
				TutorialSystem.TutorialSystemUpdater.Instance.TutorialStep(0);
			}

			// Health can drop to zero outside a fight; the death time is stamped here so
			// EventOccured can time the respawn.
			if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0) {
				Characters.CharactersStorage.Instance.PlayerCharParams.CharacterDeath = DateTime.UtcNow;
				if (PlayerAnimatorEvents == null) {
					PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
				}
				PlayerAnimatorEvents.Death ();
				return CharacterState.Death;
			}

			// Counted before the town and encounter checks, so a turn that stops at a town still
			// counts as a step.
			WalkEventsCount++;

			if (PlayerAnimatorEvents == null) {
				PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
			}
			PlayerAnimatorEvents.Run (1);

			// Random.Range with int bounds excludes the upper one, so the roll is 1 to 100,
			// compared with a percentage.
			var EncounterRoll = UnityEngine.Random.Range (1, 101);


			int NextPossibleCity = 0;

			if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > 0) {
				// NextCity 0 means no target town is set, so one is picked from CitiesList. The
				// scan assumes the list is sorted by DistanceFromStart. Walking forward, it takes
				// the first town beyond the hero. Walking back, it keeps the last town the hero has
				// already passed.
				if (TimelapseUpdater.Instance.NextCity == 0) {
					for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++) {
						if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1) {
							NextPossibleCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].DistanceFromStart;
							TimelapseUpdater.Instance.NextCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].ID;
							if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < AppSettings.SettingsGlobal.Instance.CitiesList [i].DistanceFromStart) {
								break;
							}
						} else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1) {
							if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > AppSettings.SettingsGlobal.Instance.CitiesList [i].DistanceFromStart) {
								NextPossibleCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].DistanceFromStart;
								TimelapseUpdater.Instance.NextCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].ID;
							} else {
								break;
							}
							NextPossibleCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].DistanceFromStart;
							TimelapseUpdater.Instance.NextCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].ID;
						}
					}
				} else {
					// A target town is already set; its distance is read straight from
					// CitiesDictionary.
					NextPossibleCity = AppSettings.SettingsGlobal.Instance.CitiesDictionary[TimelapseUpdater.Instance.NextCity].DistanceFromStart;
				}
			}

			// Any exception in the town or encounter checks is swallowed, and the turn falls
			// through to ordinary movement.
			try {
				ReturnCounter++;
				// After 100 walking turns, the player is offered a return to town; the counter
				// keeps running whether the offer is taken or not.
				if (ReturnCounter >= 100) {
					ReturnCounter = 0;
					SystemMessage.SystemMessageUpdater.Instance.ShowMessage (TranslationEngine.Instance.Trans ["System_Message_Label#5"], TranslationEngine.Instance.Trans ["System_Message_Text#5"], ReturnToTheCity);
				}

				// Walking forward, reaching or passing the target town ends the step there.
				if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1) {
					if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= AppSettings.SettingsGlobal.Instance.CitiesDictionary [TimelapseUpdater.Instance.NextCity].DistanceFromStart) {
						// A town with IsAvailable 0 is passed by: NextCity is cleared so the next
						// turn scans for the following town, and this turn does not move.
						if (AppSettings.SettingsGlobal.Instance.CitiesDictionary [TimelapseUpdater.Instance.NextCity].IsAvailable == 0) {
							TimelapseUpdater.Instance.NextCity = 0;
							return CharacterState.Walking;
						} else {
							// The hero is snapped onto the town's exact distance so overshooting
							// never stacks up, and the screen fades.
							Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = AppSettings.SettingsGlobal.Instance.CitiesDictionary [TimelapseUpdater.Instance.NextCity].DistanceFromStart;
							Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;
							FaderMain.Instance.StartFaderIn (2, 0f);
							return CharacterState.Walking;
						}
					}
				} else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1) {
					// Walking back, reaching a town also snaps the hero there and sets
					// WalkingDirection to 1, so the walk back ends facing forward.
					if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= AppSettings.SettingsGlobal.Instance.CitiesDictionary [TimelapseUpdater.Instance.NextCity].DistanceFromStart) {
						Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = AppSettings.SettingsGlobal.Instance.CitiesDictionary [TimelapseUpdater.Instance.NextCity].DistanceFromStart;
						Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;
						FaderMain.Instance.StartFaderIn (2, 0f);
						return CharacterState.Walking;
					}
				}

				// No encounter can happen in the first 3 steps after a fight. On steps 4 and 5 the
				// roll decides, and step 5 or later forces a fight whatever the roll.
				if (WalkEventsCount > 3) {

					// For example, with ChanceToMeetEnemy 30, a roll of 25 on step 4 starts a
					// fight and a roll of 70 does not; either roll starts a fight on step 5.
					if (EncounterRoll <= AppSettings.SettingsGlobal.Instance.ChanceToMeetEnemy || WalkEventsCount >= 5) {
						EnemyString = SelectEnemyForFight ();
						// When no enemy can be spawned, the counter restarts, so the next forced
						// encounter is again at least 5 steps away.
						if (EnemyString != "false") {
							if (PlayerAnimatorEvents == null) {
								PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
							}
							PlayerAnimatorEvents.Run (0);
							// The enemy strikes first in every roadside fight.
							TicTac = false;

							FatigueSystem.fs_Main.AddTimer (10f);

							return CharacterState.Fighting;
						} else {
							WalkEventsCount = 0;
						}
					}
				}
			} catch {

			}

			// Movement runs only when no early return happened above. Its exceptions are also
			// swallowed, leaving DistanceSum as it was at the failure.
			var DistanceSum = 0;
			try {
				if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1) {
					// The step size is speed divided by the event delay, rounded; for example,
					// MovementSpeed 12 and delay 5 give 2.4, rounded to 2 units per turn.
					DistanceSum = Mathf.RoundToInt(AppSettings.SettingsGlobal.Instance.MovementSpeed/AppSettings.SettingsGlobal.Instance.DefaultEventOccuredDelay);
					Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart+= DistanceSum;

					AchievementsSystem.Classes.AchievementsPrefs.AcivementType AT = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Distance;
					// The Distance achievement gets the hero's absolute distance, while
					// DistanceAll gets only this step; walking back feeds only DistanceAll.
					AchievementsSystem.AchievementsMain.AddAchiveValue (AT,0, Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart);

					AT = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll;
					AchievementsSystem.AchievementsMain.AddAchiveValue (AT, 0, DistanceSum);

				} else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1) {
					DistanceSum = Mathf.RoundToInt(AppSettings.SettingsGlobal.Instance.MovementSpeed/AppSettings.SettingsGlobal.Instance.DefaultEventOccuredDelay);
					Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart-= DistanceSum;

					AchievementsSystem.Classes.AchievementsPrefs.AcivementType AT = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.DistanceAll;
					AchievementsSystem.AchievementsMain.AddAchiveValue (AT, 0, DistanceSum);

				}


				if (TimelapseInfoStorage.Instance) {
					if (TimelapseInfoStorage.Instance.Storage.ContainsKey ("AllDistance")) {
						// The stored value is boxed, so it is unboxed to int before the step is
						// added.
						TimelapseInfoStorage.Instance.Storage ["AllDistance"] = (int)TimelapseInfoStorage.Instance.Storage ["AllDistance"] + DistanceSum;
					} else {
						TimelapseInfoStorage.Instance.Storage.Add ("AllDistance", DistanceSum);
					}
				}
			} catch {

			}

			// Every walking path that neither fights nor dies ends in Walking.
			return CharacterState.Walking;
		}

		/// <summary>
		/// An arena round waits at least one second after its first turn. After that, each turn has
		/// TextOccuredChance percent of spawning the next stored opponent.
		/// </summary>
		private static CharacterState ArenaBattleBehavior ()
		{	
			if (PlayerAnimatorEvents == null) {
				PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
			}

			// The first arena turn only stamps the start time. Later turns before one second has
			// passed do nothing.
			if (StartArenaTimer == DateTime.MinValue) {
				StartArenaTimer = DateTime.UtcNow;
				return CharacterState.Walking;
			} else {
				TimeSpan TS = DateTime.UtcNow.Subtract (StartArenaTimer);
				if (TS.TotalSeconds < 1f) {
					return CharacterState.Walking;
				}
			}




			if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0) {
				Characters.CharactersStorage.Instance.PlayerCharParams.CharacterDeath = DateTime.UtcNow;
				if (PlayerAnimatorEvents == null) {
					PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
				}
				PlayerAnimatorEvents.Death ();
				return CharacterState.Death;
			}

			// The walking step counter has no meaning in the arena, so it is kept at zero.
			WalkEventsCount = 0;

			// The arena hero stands still, in the idle animation, rather than running.
			PlayerAnimatorEvents.Run (0);

			var EncounterRoll = UnityEngine.Random.Range (1, 101);

			// A failed roll, or no opponents left in Arena_Info, keeps the hero waiting in
			// Walking.
			if (EncounterRoll <= AppSettings.SettingsGlobal.Instance.TextOccuredChance) {
				Debug.Log ("Arena Event Text Occured");
				EnemyString = SelectArenaEnemyForFight ();
				if (EnemyString != "false") {
					TicTac = false;
					return CharacterState.Fighting;
				}
			}


			return CharacterState.Walking;
		}

		/// <summary>
		/// Finds the town area at the hero's position, then picks an enemy from that area's
		/// EnemiesInArea, either a fixed pick during the tutorial or a weighted random one. It
		/// spawns or reuses the enemy's object, registers a copy of its parameters in
		/// EnemyActiveObjectsPool, and returns its name, or "false" when none is picked.
		/// </summary>
		public static string SelectEnemyForFight ()
		{
			string ReturningName = "false";

			int CurrentCity = 0;

			// The hero belongs to a town's area from the midpoint before that town up to the town
			// itself. For example, with towns at 0 and 100, a hero at 40 stays in the first town's
			// area and a hero at 60 is in the second.
			for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++) {
				if (i > 0) {
					if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1) {
						var PastCity = AppSettings.SettingsGlobal.Instance.CitiesList [i - 1].DistanceFromStart;
						var CurrentCityDistance = AppSettings.SettingsGlobal.Instance.CitiesList [i].DistanceFromStart;
						// Walking forward, a hero short of this midpoint stops the scan with the
						// area found on the previous pass.
						var NeededDistance = ((CurrentCityDistance - PastCity) / 2) + PastCity;
						if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < NeededDistance) {
							break;
						} else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= NeededDistance && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= CurrentCityDistance) {
							CurrentCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].ID;
							break;
						}
					} else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1) {
						var PastCity = AppSettings.SettingsGlobal.Instance.CitiesList [i - 1].DistanceFromStart;
						var CurrentCityDistance = AppSettings.SettingsGlobal.Instance.CitiesList [i].DistanceFromStart;
						// Walking back, the same midpoint splits the stretch between the two
						// towns, with each half going to its nearer town.
						var NeededDistance = PastCity + ((CurrentCityDistance - PastCity) / 2);
						if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > NeededDistance && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < CurrentCityDistance) {
							CurrentCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].ID;
							break;
						} else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= NeededDistance && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > PastCity) {
							CurrentCity = AppSettings.SettingsGlobal.Instance.CitiesList [i - 1].ID;
							break;
						}
					}
				}
					

				// A hero at or past town i counts as in its area until a later pass finds a better
				// match.
				if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= AppSettings.SettingsGlobal.Instance.CitiesList [i].DistanceFromStart) {
					CurrentCity = AppSettings.SettingsGlobal.Instance.CitiesList [i].ID;
				} 
			}

			// Enemy IDs that have no EnemyDictionary entry are removed from the town's list for
			// good; j is stepped back so the item shifted into the gap is also checked.
			for (int j = 0; j < AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity].EnemiesInArea.Count; j++) {
				if (!AppSettings.SettingsGlobal.Instance.EnemyDictionary.ContainsKey (AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity] .EnemiesInArea [j])) {
					AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity].EnemiesInArea.RemoveAt (j);
					j--;
				}
			}


			// SelectedEnemy 0 means no enemy was picked; it stays 0 if no choice below matches.
			EnemyGraduation.Clear ();
			int SelectedEnemyRange = 0;
			int SelectedEnemy = 0;

			// While tutorial step 2 is done and step 3 is not, the choice is fixed rather than
			// random. It takes the common area enemy, with ChanceToMeet above 15, that has the
			// highest Thunder resistance. Rare ones, which flee, are skipped.
			if (TutorialSystem.TutorialSystemUpdater.Instance != null && TutorialSystem.TutorialSystemUpdater.Instance.Steps [2].StepComplete
			    && !TutorialSystem.TutorialSystemUpdater.Instance.Steps [3].StepComplete) {
				// Ties keep the first enemy in the list, because the comparison is strictly
				// greater.
				AppSettings.SettingsGlobal.EnemyListClass ThunderBoss = null;
				for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity].EnemiesInArea.Count; i++) {
					AppSettings.SettingsGlobal.EnemyListClass enc = AppSettings.SettingsGlobal.Instance.EnemyDictionary [AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity].EnemiesInArea [i]];
					if (enc.ChanceToMeet <= 15) {
						continue;
					}
					if (ThunderBoss == null) {
						ThunderBoss = enc;
					} else if (enc.Parameters.ElementsResistance.Thunder > ThunderBoss.Parameters.ElementsResistance.Thunder) {
						ThunderBoss = enc;
					}
				}
				if (ThunderBoss != null) {
					SelectedEnemy = ThunderBoss.ID;
				}
				// Picking the tutorial enemy also makes step 3 ready.
				if (TutorialSystem.TutorialSystemUpdater.Instance.Steps.Count > 3) {
					TutorialSystem.TutorialSystemUpdater.Instance.Steps [3].StepReady = true;
				}

			} else {

				// Common enemies, with ChanceToMeet above 15, weigh their own ChanceToMeet. Rare
				// ones weigh 1 unless a MonsterKill achievement lowers their base chance as they
				// are killed more.
				for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity].EnemiesInArea.Count; i++) {
					AppSettings.SettingsGlobal.EnemyListClass enc = AppSettings.SettingsGlobal.Instance.EnemyDictionary [AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity].EnemiesInArea [i]];
					int Chance = enc.ChanceToMeet;
					// With no achievement prefs loaded, a rare enemy weighs 1.
					if (Chance <= 15) {
						if (AchievementsSystem.AchievementsMain.CurrentPrefs == null) {
							Chance = 1;
						} else {
							AchievementsSystem.Classes.AchievementsPrefs.AchivementClass AC = null;
							for (int a = 0; a < AchievementsSystem.AchievementsMain.CurrentPrefs.Acivements.Count; a++) {
								if (AchievementsSystem.AchievementsMain.CurrentPrefs.Acivements [a].Type == AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill && AchievementsSystem.AchievementsMain.CurrentPrefs.Acivements [a].ID == enc.ID) {
									AC = AchievementsSystem.AchievementsMain.CurrentPrefs.Acivements [a];
									break;
								}
							}

							if (AC != null) {
								if (AC.Value <= 10 && AC.Value > 0) {
									// With 1 to 10 kills the weight is chance times (1 -
									// kills/10); for example, ChanceToMeet 10 with 3 kills gives
									// 10 - 0.1 * 30 = 7, and 10 kills gives 0, then raised to 1.
									Chance = Mathf.RoundToInt (enc.ChanceToMeet - (enc.ChanceToMeet / 100f) * (AC.Value / 0.1f));
								} else if (AC.Value > 10) {
									Chance = 1;
								}
							} else {
								Chance = 1;
							}

							// Each enemy keeps at least weight 1, so every listed enemy can be
							// picked.
							if (Chance < 1) {
								Chance = 1;
							}

						}
					}

					// For example, weights 50, 30 and 7 give ranges [0,50), [50,80) and [80,87),
					// for a total of 87.
					EnemyGraduation.Add (new Vector2 (SelectedEnemyRange, SelectedEnemyRange + Chance));
					SelectedEnemyRange += Chance;
				}

				// The roll runs from 1 to total minus 1 because the int upper bound is excluded.
				// In the example above, 1 to 86 is drawn, so the first enemy wins on 1 to 49.
				var EnemyRoll = UnityEngine.Random.Range (1, SelectedEnemyRange);
				for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity].EnemiesInArea.Count; i++) {
					if (EnemyRoll >= EnemyGraduation [i].x) {
						if (EnemyRoll < EnemyGraduation [i].y) {
							SelectedEnemy = AppSettings.SettingsGlobal.Instance.CitiesDictionary [CurrentCity].EnemiesInArea [i];
							break;
						}
					}
				}

			}

			// Nothing is spawned when no enemy was picked, but the enemy info panel is still
			// reloaded below.
			if (SelectedEnemy != 0) {

				if (AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].ChanceToMeet <= 15) {
					RareLabel.Instance.Show ();
					// Integer division; an enemy with under 5000 health gets 0 and flees on its
					// first fighting turn.
					EnemyRunCounter = AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].Parameters.CharParametes.Health / 5000;
				}
				GameObject EnemyObject = null;
				Characters.Enemy.EnemyUpdater EU = null;
				// A pooled object for the same prefab is reused and taken off the pool, with its
				// transform reset to the prefab's and its animator reset.
				if (Characters.Enemy.EnemyMain.EnemyObjectsPool.ContainsKey (AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab) && Characters.Enemy.EnemyMain.EnemyObjectsPool [AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab].Count > 0) {
					EnemyObject = Characters.Enemy.EnemyMain.EnemyObjectsPool [AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab] [0];
					Characters.Enemy.EnemyMain.EnemyObjectsPool [AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab].RemoveAt (0);

					GameObject EnemyPrefabObject = ResourcesLoader.Loader.Load ("Enemy/"+AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab, typeof(GameObject)) as GameObject;
					EnemyObject.transform.position = EnemyPrefabObject.transform.position;
					EnemyObject.transform.rotation = EnemyPrefabObject.transform.rotation;
					EU = EnemyObject.GetComponent<Characters.Enemy.EnemyUpdater> ();
					EU.AnimatorEventsScript.Reset ();
				}



				// Without a pooled object, a new one is instantiated at the prefab's own position
				// and rotation.
				if (EnemyObject == null) {
					GameObject EnemyPrefabObject = ResourcesLoader.Loader.Load ("Enemy/"+AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab, typeof(GameObject)) as GameObject;
					EnemyObject = GameObject.Instantiate (EnemyPrefabObject, EnemyPrefabObject.transform.position, EnemyPrefabObject.transform.rotation);
				}

				// Active enemies are keyed by prefab name, which the fight later finds by removing
				// the "(Clone)" suffix from the object's name.
				if (!Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.ContainsKey (AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab)) {
					Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Add (AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab, new List<Characters.Enemy.EnemyMain.EnemyInfoClass>());
				}

				Characters.Enemy.EnemyMain.EnemyInfoClass EIC = new Characters.Enemy.EnemyMain.EnemyInfoClass ();
				EIC.Object = EnemyObject;
				EIC.ID = SelectedEnemy;
				// A JsonUtility round-trip builds a separate ParametersClass, so damage in the
				// fight lands on this copy and not on the EnemyDictionary entry shared by later
				// spawns.
				string EnemyParametersJson = JsonUtility.ToJson (AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].Parameters);
				EIC.Parameters = JsonUtility.FromJson<Characters.Parameters.ParametersClass> (EnemyParametersJson);
				// _ClickerHealth starts equal to ClickerHealth for each new enemy.
				EIC.Parameters.CharParametes._ClickerHealth = EIC.Parameters.CharParametes.ClickerHealth;
				Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [AppSettings.SettingsGlobal.Instance.EnemyDictionary [SelectedEnemy].EnemyPrefab].Add (EIC);

				EnemyObject.SetActive (true);

				ReturningName = EIC.Parameters.Name;

			}

			// Load(false) is called even when nothing was spawned.
			UI.EnemyInfo.EnemyInfoUI.Instance.Load (false);
			return ReturningName;
		}

		/// <summary>
		/// Takes a random stored arena opponent, builds them as a player character facing the hero,
		/// registers them in EnemyActiveObjectsPool, and removes them from the stored Arena_Info
		/// list. It returns the opponent's name, or "false" when there is no Arena_Info or no
		/// opponent left.
		/// </summary>
		private static string SelectArenaEnemyForFight ()
		{

			string ReturningName = "false";


			// Without the Arena_Info key, or with an empty opponent list, nothing is spawned.
			if (AppSettings.PlayerPrefsLoader.HasKey ("Arena_Info")) {
				Arena.Classes.ArenaClass OpponentsInfo = JsonUtility.FromJson<Arena.Classes.ArenaClass> (AppSettings.PlayerPrefsLoader.GetString ("Arena_Info"));
				if (OpponentsInfo.OpponentsForFight.Count > 0) {
					int RandomOpponent = UnityEngine.Random.Range (0, OpponentsInfo.OpponentsForFight.Count);

					Characters.Generator.Classes.RecipeClass CharacterRecipe = JsonUtility.FromJson<Characters.Generator.Classes.RecipeClass> (OpponentsInfo.OpponentsForFight [RandomOpponent].Recipe);
					Debug.Log ("Recipe: " + OpponentsInfo.OpponentsForFight [RandomOpponent].Recipe);

					GameObject PrefabObject = ResourcesLoader.Loader.Load ("Player/" + CharacterRecipe.Gender.ToString () + "Player", typeof(GameObject)) as GameObject;

					// The opponent stands at this fixed arena point and steps to FightingPoint for
					// blows.
					Vector3 Pos = new Vector3 (6f, 0.8f, 35.37328f);
					GameObject ObjectPlayer = GameObject.Instantiate (PrefabObject, Pos, PrefabObject.transform.rotation);
					// The negative x scale mirrors the model so the opponent faces the hero.
					ObjectPlayer.transform.localScale = new Vector3 (-0.8f, 0.8f, 0.8f);
					Characters.Actions.PlayerCharacterUpdater OS_Script = ObjectPlayer.GetComponent<Characters.Actions.PlayerCharacterUpdater> ();
					OS_Script.NormalPoint = Pos;
					OS_Script.FightingPoint = new Vector3 (2f, 0.8f, 35.37328f);

					Characters.Generator.GeneratorUpdater CGU = ObjectPlayer.transform.GetChild (0).GetComponent<Characters.Generator.GeneratorUpdater> ();
					CGU.Recipe = CharacterRecipe;

					ReturningName = OpponentsInfo.OpponentsForFight[RandomOpponent].Name;

					// The key is the prefab's name, while Instantiate names the object with
					// "(Clone)" appended; the kill code removes that suffix to find this key
					// again.
					if (!Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.ContainsKey (PrefabObject.name)) {
						Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Add (PrefabObject.name, new List<Characters.Enemy.EnemyMain.EnemyInfoClass>());
					}

					Characters.Enemy.EnemyMain.EnemyInfoClass EIC = new Characters.Enemy.EnemyMain.EnemyInfoClass ();
					EIC.Object = ObjectPlayer;
					EIC.Name = ReturningName;
					string OpponentParametrs = OpponentsInfo.OpponentsForFight [RandomOpponent].Params;
					EIC.Parameters.CharParametes = JsonUtility.FromJson<Characters.Parameters.ParametersClass.Parameters> (OpponentParametrs);

					Debug.Log ("Params "+ OpponentsInfo.OpponentsForFight[RandomOpponent].Params);

					// The opponent always starts at full calculated max health, whatever Health
					// the stored Params held.
					int MaxOpponentHealth = Characters.Calculations.MaxHealth.Calculate (EIC.Parameters);

					EIC.Parameters.CharParametes.Health = MaxOpponentHealth;
					// ClickerHealth is a tenth of health, with a floor of 2500; for example, 18000
					// health gives 1800, raised to 2500, and 40000 health gives 4000.
					EIC.Parameters.CharParametes.ClickerHealth = Mathf.RoundToInt (EIC.Parameters.CharParametes.Health/10);
					if (EIC.Parameters.CharParametes.ClickerHealth < 2500f) {
						EIC.Parameters.CharParametes.ClickerHealth = 2500f;
					}
					EIC.Parameters.CharParametes._ClickerHealth = EIC.Parameters.CharParametes.ClickerHealth;

					Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [PrefabObject.name].Add (EIC);


					// The recipe's equipment is replaced by the Params equipment before LoadRecipe
					// builds the model, so the model shows the gear the opponent fights with.
					CGU.Recipe.Equipment.Armour = EIC.Parameters.CharParametes.Equipment.Armour;
					CGU.Recipe.Equipment.Gloves = EIC.Parameters.CharParametes.Equipment.Gloves;
					CGU.Recipe.Equipment.Helmet = EIC.Parameters.CharParametes.Equipment.Helmet;
					CGU.Recipe.Equipment.Shoes = EIC.Parameters.CharParametes.Equipment.Shoes;
					CGU.Recipe.Equipment.Weapon = EIC.Parameters.CharParametes.Equipment.Weapon;


					Characters.Generator.GeneratorMain.LoadRecipe (CGU);


					OS_Script.AnimatorEventsScript.Run (0);

					// Each stored opponent is fought at most once; the shortened list is written
					// back straight away.
					OpponentsInfo.OpponentsForFight.RemoveAt (RandomOpponent);

					AppSettings.PlayerPrefsLoader.SetString ("Arena_Info", JsonUtility.ToJson (OpponentsInfo));
				}
			}

			// Load(true) is called even when no opponent was spawned.
			UI.EnemyInfo.EnemyInfoUI.Instance.Load (true);

			return ReturningName;
		}

		/// <summary>
		/// Resolves one blow: a random active enemy is taken, then either the player strikes
		/// (TicTac true) or the enemy strikes. The result is Fighting, Escape after a roadside kill
		/// or flight, Wait after an arena win, or Death. Popup messages for both sides are shown at
		/// the end.
		/// </summary>
		public static CharacterState DefaultFightingBehavior (bool IsArena = false)
		{
			WalkEventsCount = 0;

			// While a tutorial step blocks play, the fight pauses with no blow struck.
			if (TutorialSystem.TutorialSystemUpdater.Instance.StepBlock != null) {
				return CharacterState.Fighting;
			}

			if(!TutorialSystem.TutorialSystemUpdater.Instance.Steps[1].StepComplete){
				TutorialSystem.TutorialSystemUpdater.Instance.TutorialStep(1);
			}

			// The popup lists hold only this turn's lines.
			MessageCharIcon.Clear ();
			MessageCharText.Clear ();
			MessageEnemyIcon.Clear ();
			MessageEnemyText.Clear ();

			CharacterState NextCharState = CharacterState.Fighting;


			Characters.Enemy.EnemyMain.EnemyInfoClass EnemyInfo = null;
			Characters.Enemy.EnemyUpdater EU = null;

			// With several prefab keys active, both the key and the entry under it are random;
			// with a single key only the entry is random.
			if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Count > 1) {
				List<string> AllEnemies = new List<string> (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Keys);
				string EnemyKey = AllEnemies [UnityEngine.Random.Range (0, AllEnemies.Count)];
				if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool[EnemyKey].Count > 1) {
					int RandomEnemy = UnityEngine.Random.Range (0, Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey].Count);
					EnemyInfo = Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey] [RandomEnemy];
				} else {
					EnemyInfo = Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey] [0];
				}
			} else if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Count == 1) {
				List<string> AllEnemies = new List<string> (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Keys);
				string EnemyKey = AllEnemies [0];
				if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool[EnemyKey].Count > 1) {
					int RandomEnemy = UnityEngine.Random.Range (0, Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey].Count);
					EnemyInfo = Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey] [RandomEnemy];
				} else {
					EnemyInfo = Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey] [0];
				}
			
			} else if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Count == 0) {
				// An empty pool only logs; EnemyInfo stays null.
				Debug.Log ("No Enemy In Pool For Fight");
			}

			if (PlayerAnimatorEvents == null) {
				PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
			}


			// Arena opponents carry a PlayerCharacterUpdater and monsters an EnemyUpdater, so the
			// animator is found differently for each.
			if (EnemyAnimatorEvents == null) {
				if (IsArena) {
					EnemyAnimatorEvents = EnemyInfo.Object.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
				} else {
					if (EU == null) {
						try {
							if (EnemyInfo != null && EnemyInfo.Object != null) {
								EU = EnemyInfo.Object.GetComponent<Characters.Enemy.EnemyUpdater> ();
							}
						} catch {
						}
					}
					if (EU != null) {
						EnemyAnimatorEvents = EU.AnimatorEventsScript;
					}
				}
			}
				
			// If the enemy's health already reached zero between turns, for example from a spell,
			// the player's turn is forced so the kill is handled below without a new blow.
			if (EnemyInfo.Parameters.CharParametes.Health <= 0 && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health > 0) {
				TicTac = true;
			}

			// Likewise, a hero killed between turns forces the enemy's turn so the death path
			// runs.
			if (EnemyInfo.Parameters.CharParametes.Health > 0 && Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0) {
				TicTac = false;
			}

			// Outside the arena, a rare enemy spends one from EnemyRunCounter on every fighting
			// turn, the player's and its own alike, and flees at zero or below with no rewards.
			if (!IsArena && AppSettings.SettingsGlobal.Instance.EnemyDictionary [EnemyInfo.ID].ChanceToMeet <= 15) {
				EnemyRunCounter--;
				if (EnemyRunCounter <= 0) {
					if (EU == null) {
						try {
							if (EnemyInfo != null && EnemyInfo.Object != null) {
								EU = EnemyInfo.Object.GetComponent<Characters.Enemy.EnemyUpdater> ();
							}
						} catch {
						}
					}
					if (EU != null) {
						EU.CurrentCharacterState = Characters.Enemy.EnemyUpdater.CharacterState.Escape;
					}
					if (EnemyAnimatorEvents != null) {
						EnemyAnimatorEvents.Escape ();
					}
					if (PlayerAnimatorEvents == null) {
						PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
					}
					PlayerAnimatorEvents.Run (1);

					// Instantiate appends "(Clone)" to object names; removing it gives back the
					// pool key.
					string EnemyKey = EnemyInfo.Object.name.Replace ("(Clone)", string.Empty);

					for (int i = 0; i < Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey].Count; i++) {
						if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey] [i].Object == EnemyInfo.Object) {
							Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey].RemoveAt (i);
							if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey].Count == 0) {
								if (EU == null) {
									try {
										if (EnemyInfo != null && EnemyInfo.Object != null) {
											EU = EnemyInfo.Object.GetComponent<Characters.Enemy.EnemyUpdater> ();
										}
									} catch {
									}
								}
								if (EU != null) {
									EU.CurrentCharacterState = Characters.Enemy.EnemyUpdater.CharacterState.Escape;
								}
								Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Remove (EnemyKey);
							}
							break;
						}
					}

					// A fled enemy goes to EnemyDeathObjectsPool just as a killed one does.
					Characters.Enemy.EnemyMain.EnemyDeathObjectsPool.Add (EnemyInfo.Object);
					// As after a kill, the next fight looks its animator up on its own enemy.
					EnemyAnimatorEvents = null;

					NextCharState = CharacterState.Escape;
					return NextCharState;
				}
			}

			// Only one side strikes per call; the flag is flipped at the end of each branch.
			if (TicTac) {
				PlayerAnimatorEvents.Punch (1);
				Audio.AudioMain.PlaySound ("Stroke1");
				BattleSystem.BattleSystemPuncher.DamageInfoClass DIC = null;

				// An enemy already at zero health is not punched; a DamageInfoClass is built with
				// TargetDeath set so the kill runs.
				if (EnemyInfo.Parameters.CharParametes.Health > 0) {
					DIC = BattleSystem.BattleSystemPuncher.Punch (Characters.CharactersStorage.Instance.PlayerCharParams, EnemyInfo.Parameters);
					MessageEnemyIcon.Add ("UI/Heart_1");
					if (DIC.Damage != 0) {
						MessageEnemyText.Add ("-" + Mathf.RoundToInt (DIC.Damage));
					} else {
						MessageEnemyText.Add (TranslationEngine.Instance.Trans ["Battle_Miss"]);
					}
				} else {
					// No popup line is added for this forced kill.
					DIC = new BattleSystem.BattleSystemPuncher.DamageInfoClass ();
					DIC.TargetDeath = true;
				}

				// The kill removes this enemy's entry from the active pool. When its prefab key
				// has no entries left, the object is put in its death state and the key is
				// removed.
				if (DIC.TargetDeath) {
					
					if (!IsArena) {
						if (PlayerAnimatorEvents == null) {
							PlayerAnimatorEvents = Characters.CharactersStorage.Instance.LocalPlayerObject.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().AnimatorEventsScript;
						}
						PlayerAnimatorEvents.Run (1);
					}

					bool FoundEnemy = false;

					// See the flight path above for how the key is rebuilt from the object name.
					string EnemyKey = EnemyInfo.Object.name.Replace ("(Clone)", string.Empty);

					for (int i = 0; i < Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey].Count; i++) {
						if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey] [i].Object == EnemyInfo.Object) {
							Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey].RemoveAt (i);
							// The death state is only set when this was the last entry under its
							// key.
							if (Characters.Enemy.EnemyMain.EnemyActiveObjectsPool [EnemyKey].Count == 0) {
								if (IsArena) {
									EnemyInfo.Object.GetComponent<Characters.Actions.PlayerCharacterUpdater> ().CurrentCharacterState = Characters.Actions.PlayerCharacterUpdater.CharacterState.Death;
								} else {
									if (EU == null) {
										try {
											if (EnemyInfo != null && EnemyInfo.Object != null) {
												EU = EnemyInfo.Object.GetComponent<Characters.Enemy.EnemyUpdater> ();
											}
										} catch {
										}
									}
									if (EU != null) {
										EU.CurrentCharacterState = Characters.Enemy.EnemyUpdater.CharacterState.Death;
									}
								}
								Characters.Enemy.EnemyMain.EnemyActiveObjectsPool.Remove (EnemyKey);
							}
							FoundEnemy = true;
							break;
						}
					}

					if (FoundEnemy) {
						// Rewards, achievements and the death animation only run when the enemy
						// was found and removed, so an enemy that is not in the pool earns
						// nothing.
						Characters.Enemy.EnemyMain.EnemyDeathObjectsPool.Add (EnemyInfo.Object);
						if (EnemyAnimatorEvents != null) {
							EnemyAnimatorEvents.Death ();
						}
						EnemyAnimatorEvents = null;

						// Roadside kills give rewards and add MonsterKill for this enemy ID, which
						// lowers its future weight if it is rare, plus Kills. Arena kills count as
						// wins.
						if (!IsArena) {
							EventBehaviorAddRewards.Add (EnemyInfo, MessageCharIcon, MessageCharText);
							AchievementsSystem.Classes.AchievementsPrefs.AcivementType AT = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.MonsterKill;
							AchievementsSystem.AchievementsMain.AddAchiveValue (AT,EnemyInfo.ID, 1);

							AT = AchievementsSystem.Classes.AchievementsPrefs.AcivementType.Kills;
							AchievementsSystem.AchievementsMain.AddAchiveValue (AT, 0, 1);
						} else {
							AchievementsSystem.AchievementsMain.AddAchiveValue (AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaWins, 0, 1);
							WinnerLabel.Instance.Show ();
							Arena.ArenaMain.AddWin ();
						}
					}

					// A roadside kill goes through Escape back to walking. An arena win waits in
					// Wait for the 5-second respawn.
					if (!IsArena) {
						NextCharState = CharacterState.Escape;
					} else {
						// EventOccured reads this timestamp in the same call, as the Wait check
						// follows.
						ArenaWinTimer = DateTime.UtcNow;
						NextCharState = CharacterState.Wait;
					}
					UI.EnemyInfo.EnemyInfoUI.Instance.Load (false);
				}

				// After the player's strike, whether or not it killed, the enemy strikes next.
				TicTac = false;

			} else if (!TicTac) {
				if (EnemyAnimatorEvents != null) {
					EnemyAnimatorEvents.Punch (1);
				}
				Audio.AudioMain.PlaySound ("Stroke2");
				BattleSystem.BattleSystemPuncher.DamageInfoClass DIC = null;
				bool TutorialStrike = false;
				// Before the distance of the town with ID 1, enemy blows outside the arena are
				// flagged as tutorial strikes for Punch.
				if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < AppSettings.SettingsGlobal.Instance.CitiesDictionary [1].DistanceFromStart && !IsArena) {
					TutorialStrike = true;
				}
				if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health > 0) {
					// At 50 health or less, the tutorial's step 4 is triggered before the blow
					// lands.
					if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 50) {
						TutorialSystem.TutorialSystemUpdater.Instance.TutorialStep (4);
					}
					DIC = BattleSystem.BattleSystemPuncher.Punch (EnemyInfo.Parameters, Characters.CharactersStorage.Instance.PlayerCharParams, TutorialStrike);
					MessageCharIcon.Add ("UI/Heart_1");
					if (DIC.Damage != 0) {
						MessageCharText.Add ("-" + Mathf.RoundToInt (DIC.Damage));
					} else {
						MessageCharText.Add (TranslationEngine.Instance.Trans ["Battle_Miss"]);
					}
				} else {
					DIC = new BattleSystem.BattleSystemPuncher.DamageInfoClass ();
					DIC.TargetDeath = true;
				}

				// A hero killed by this blow is stamped with the death time, which is where the
				// 5-second respawn delay starts.
				if (DIC.TargetDeath) {
					Characters.CharactersStorage.Instance.PlayerCharParams.CharacterDeath = DateTime.UtcNow;
					PlayerAnimatorEvents.Death ();
					LoseLabel.Instance.Show ();
					Audio.AudioMain.PlayUISound ("Lose");

					// An arena loss is reported to ArenaMain. A roadside loss sends an analytics
					// event naming the monster as "id_" plus its ID.
					if (IsArena) {
						Arena.ArenaMain.Lose ();
					} else {
						Dictionary<string, object> AnalyticsResult = new Dictionary<string, object> ();
						AnalyticsResult.Add ("MonsterLose", "id_" + EnemyInfo.ID);

						AppMetricaStratum.am_Stratum.Event ("InGame", AnalyticsResult);
					}
					NextCharState = CharacterState.Death;
				}

				// The player strikes on the next turn.
				TicTac = true;
			}

			// Both lists must be filled to show a popup. Its last argument follows the walking
			// direction, and it is always true in the arena.
			if (MessageEnemyIcon.Count > 0 && MessageEnemyText.Count > 0) {
				if (!IsArena) {
					if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1) {
						UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo (EnemyInfo.Object, MessageEnemyIcon, MessageEnemyText, false, false);
					} else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1) {
						UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo (EnemyInfo.Object, MessageEnemyIcon, MessageEnemyText, false, true);
					}
				} else {
					UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo (EnemyInfo.Object, MessageEnemyIcon, MessageEnemyText, false, true);
				}
				
			}

			// Player popups use the walking direction only, so they also show in the arena, by the
			// hero's stored direction.
			if (MessageCharIcon.Count > 0 && MessageCharText.Count > 0) {

				if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1) {
					UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo (Characters.CharactersStorage.Instance.LocalPlayerObject, MessageCharIcon, MessageCharText, false, false);
				} else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1) {
					UI.InSceneInfo.CharTopInfo.CharTopInfoMain.StartInfo (Characters.CharactersStorage.Instance.LocalPlayerObject, MessageCharIcon, MessageCharText, false, true);
				}
			}

			// Stays Fighting unless a kill, flight or death changed it above.
			return NextCharState;
		}



		/// <summary>
		/// Escape always leads straight back to Walking on the next turn. The walk counter starts
		/// over here too, as a spell kill reaches Escape without a fighting turn.
		/// </summary>
		private static CharacterState DefaultWaitBehavior (bool arena)
		{
			WalkEventsCount = 0;
			return CharacterState.Walking;
		}

		/// <summary>
		/// Callback for the message offered every 100 walking turns. It sets the state to Walking
		/// before respawning, so the road starts fresh even if a fight was on.
		/// </summary>
		public static void ReturnToTheCity ()
		{
			CurrentCharacterState = CharacterState.Walking;
			EventBehaviorCharRespawn.Respawn ();

		}
	}
}
