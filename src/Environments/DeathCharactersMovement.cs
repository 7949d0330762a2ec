/*
 * Scrolls dead enemy bodies leftward with the terrain while the player walks or strafes. Once a
 * body passes x = -10, it is recycled into EnemyMain.EnemyObjectsPool.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using AppSettings;
using Characters.Enemy;
using ADS;
using TimelapseSystem.Bahaviors;

namespace Environments
{
	public class DeathCharactersMovement : MonoBehaviour
	{
		/// <summary>
		/// Shared scratch vector, reused for every body's position each frame.
		/// </summary>
		public static Vector3 TempVector = Vector3.zero;

		private void Update()
		{
			// Bodies only move while the character state is Walking or Strafing.
			if (EventBehaviorMain.CurrentCharacterState != EventBehaviorMain.CharacterState.Walking && EventBehaviorMain.CurrentCharacterState != EventBehaviorMain.CharacterState.Strafing)
			{
				return;
			}
			if (EnemyMain.EnemyDeathObjectsPool.Count > 0)
			{
				for (int i = 0; i < EnemyMain.EnemyDeathObjectsPool.Count; i++)
				{
					// Destroyed entries are dropped; the index steps back so the entry after each
					// removal is still moved this frame.
					if (!EnemyMain.EnemyDeathObjectsPool[i])
					{
						EnemyMain.EnemyDeathObjectsPool.RemoveAt(i);
						i--;
						continue;
					}
					TempVector = EnemyMain.EnemyDeathObjectsPool[i].transform.position;
					// Each speed reward adds 5% of the base terrain speed. For example, base 2
					// with SpeedRewards 2 gives 2 + 0.02 × 10 = 2.2.
					float speed = SettingsGlobal.Instance.TerrainMovementSpeed + SettingsGlobal.Instance.TerrainMovementSpeed / 100f * (ADSMain.ADSData.SpeedRewards * 5);
					TempVector.x -= Time.deltaTime * speed;
					EnemyMain.EnemyDeathObjectsPool[i].transform.position = TempVector;
					if (TempVector.x <= -10f)
					{
						// The pool key is the object's name without the "(Clone)" suffix that
						// Instantiate adds, so recycled bodies are grouped by their source name.
						string key = EnemyMain.EnemyDeathObjectsPool[i].name.Replace("(Clone)", string.Empty);
						if (!EnemyMain.EnemyObjectsPool.ContainsKey(key))
						{
							EnemyMain.EnemyObjectsPool.Add(key, new List<GameObject>());
						}
						EnemyMain.EnemyObjectsPool[key].Add(EnemyMain.EnemyDeathObjectsPool[i]);
						EnemyMain.EnemyDeathObjectsPool[i].SetActive(false);
						EnemyMain.EnemyDeathObjectsPool.RemoveAt(i);
						i--;
					}
				}
			}
		}
	}
}
