/*
 * Handles the player's death. It clears all enemy lists, sets the state to Walking, moves the
 * player to a city chosen from their distance and direction, sets the direction to 1, and calls
 * StartFaderIn with 5 for the arena or 2 otherwise. Non-arena deaths also raise
 * BonusesTipUpdater.FailCounter.
 */
using Characters;
using Characters.Actions;
using Characters.Enemy;
using ADS;
using UnityEngine;

namespace TimelapseSystem.Bahaviors
{
	public class EventBehaviorCharRespawn
	{
		public static void Respawn(bool IsArena = false)
		{
			EnemyMain.ClearAllEnemyLists();

			PlayerCharacterAnimatorEvents animatorEvents = CharactersStorage.Instance.LocalPlayerObject.
				GetComponent<PlayerCharacterUpdater>().AnimatorEventsScript;

			EventBehaviorMain.CurrentCharacterState = EventBehaviorMain.CharacterState.Walking; // смерть и возврат в начало города
			// Kept as the target when no available city matches.
			int CityID = 1;
			// Cities with IsAvailable 0 are skipped. Walking forward picks the last city at or
			// behind the player; walking back picks the first city at or ahead of them. Example:
			// cities at 0, 100 and 200, player at 150: forward gives 100, back gives 200.
			for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++) 
			{
				if (AppSettings.SettingsGlobal.Instance.CitiesList[i].IsAvailable == 0)
					continue;
				if(CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
				{
					if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
					{
						break;
					}
					CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
				}
				if(CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
				{	
					if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
					{
						CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
					}
					else
					{
						CityID = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
						break;
					}
				}
			}

			// CitiesDictionary is looked up by the chosen city ID.
			CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityID].DistanceFromStart;
			CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;

			if(!IsArena)
			{
				FaderMain.Instance.StartFaderIn(2);
			}
			if(IsArena)
			{
				FaderMain.Instance.StartFaderIn(5);
			}
			if(!IsArena)
			{
				BonusesTipUpdater.FailCounter++;
			}
		}
	}
}
