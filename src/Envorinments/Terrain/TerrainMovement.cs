/*
 * Streams terrain tiles past the player. Each frame, while the player is alive and walking or
 * strafing, every active tile slides left, and tiles past x = -24.5 are deactivated into a
 * per-path pool. When the newest tile reaches x = -15.4, another is placed 40 units to its right.
 * The next piece depends on a city chosen from the player's distance from start: its terrain type
 * picks the folder, the distance to it picks near or far tiles, end pieces join near and far runs,
 * and a transition folder bridges a change of type. Both dictionaries are static and shared by all
 * instances.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using AppSettings;
using ADS;
using ResourcesLoader;
using Characters;
using TimelapseSystem.Bahaviors;

namespace Envorinments.Terrain
{
	public class TerrainMovement : MonoBehaviour
	{
		/// <summary>
		/// Record for one placed tile. Link is the resource path it was loaded from and its key in
		/// TerrainList, and Type is the terrain type it was chosen for. CurrentOffset is the
		/// position that Update moves and copies onto Tr each frame, so any other change to Tr's
		/// position is overwritten.
		/// </summary>
		public class ListOfActiveTerrain
		{
			public string Link;

			public int Type;

			public Transform Tr;

			public Vector3 CurrentOffset = default(Vector3);
		}

		/// <summary>
		/// The newest tile placed; its Link and Type decide the next piece, and its CurrentOffset
		/// decides where that piece goes. It is held per instance and starts null.
		/// </summary>
		private ListOfActiveTerrain LastAddTerrain;

		/// <summary>
		/// Active tiles, grouped by resource path. Keys are dropped only by Awake's Clear, so Count
		/// is 0 only until the first tile is spawned after it.
		/// </summary>
		private static Dictionary<string, List<ListOfActiveTerrain>> TerrainList = new Dictionary<string, List<ListOfActiveTerrain>>();

		/// <summary>
		/// Deactivated tiles by resource path, reused before a new copy is loaded; Awake does not
		/// clear it.
		/// </summary>
		private static Dictionary<string, List<GameObject>> DesabledTerrainList = new Dictionary<string, List<GameObject>>();

		/// <summary>
		/// Destroys tiles left in the static list by an earlier instance, so the first Update
		/// starts a fresh run.
		/// </summary>
		private void Awake()
		{
			foreach (KeyValuePair<string, List<ListOfActiveTerrain>> PathTiles in TerrainList)
			{
				for (int i = 0; i < PathTiles.Value.Count; i++)
				{
					if (PathTiles.Value[i].Tr != null)
					{
						UnityEngine.Object.Destroy(PathTiles.Value[i].Tr.gameObject);
					}
				}
			}
			TerrainList.Clear();
		}

		private void Update()
		{
			// Nothing scrolls or spawns while the player is dead or in any state other than
			// walking or strafing.
			if (CharactersStorage.Instance.PlayerCharParams.CharParametes.Health <= 0)
			{
				return;
			}
			if (TimelapseSystem.Bahaviors.EventBehaviorMain.CurrentCharacterState != TimelapseSystem.Bahaviors.EventBehaviorMain.CharacterState.Walking && TimelapseSystem.Bahaviors.EventBehaviorMain.CurrentCharacterState != TimelapseSystem.Bahaviors.EventBehaviorMain.CharacterState.Strafing)
			{
				return;
			}
			string terrainPath = string.Empty;
			// The first tile of a run is placed at the prefab's own position and rotation, and the
			// function then returns without moving anything this frame.
			if (TerrainList.Count == 0)
			{
				GameObject terrainObject = null;
				int cityId = 0;
				// Chooses a city by walking CitiesList in order. Walking forward (1), it switches
				// to the later city at the integer midpoint: cities at 0 and 1000 give mid 500, so
				// distance 600 selects the second city. Distance 400 breaks and keeps the first,
				// set by the previous iteration's final check. Walking back (-1), (mid, next)
				// gives the later city and (prev, mid] the earlier one. With nothing matched,
				// cityId stays 0.
				for (int i = 0; i < SettingsGlobal.Instance.CitiesList.Count; i++)
				{
					if (i > 0)
					{
						if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
						{
							int prevDistance = SettingsGlobal.Instance.CitiesList[i - 1].DistanceFromStart;
							int nextDistance = SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
							int midDistance = (nextDistance - prevDistance) / 2 + prevDistance;
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < midDistance)
							{
								break;
							}
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= midDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= nextDistance)
							{
								cityId = SettingsGlobal.Instance.CitiesList[i].ID;
								break;
							}
						}
						else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
						{
							int prevDistance = SettingsGlobal.Instance.CitiesList[i - 1].DistanceFromStart;
							int nextDistance = SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
							int midDistance = (nextDistance - prevDistance) / 2 + prevDistance;
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > midDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < nextDistance)
							{
								cityId = SettingsGlobal.Instance.CitiesList[i].ID;
								break;
							}
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= midDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > prevDistance)
							{
								cityId = SettingsGlobal.Instance.CitiesList[i - 1].ID;
								break;
							}
						}
					}
					if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
					{
						cityId = SettingsGlobal.Instance.CitiesList[i].ID;
					}
				}
				int terrainType = SettingsGlobal.Instance.CitiesDictionary[cityId].TerrainType;
				int distanceToCity = CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart - SettingsGlobal.Instance.CitiesDictionary[cityId].DistanceFromStart;
				// At the first spawn, a distance over 500 from the chosen city picks a far tile
				// and anything else a near one; later spawns use 700.
				if (distanceToCity > 500 || distanceToCity < -500)
				{
					string folder = "Type" + terrainType;
					terrainPath = "Terrains/" + folder + "/Terrain_far";
					// Here the last link is compared within the current folder, which is the
					// transition folder when the type changed.
					if (LastAddTerrain != null)
					{
						if (LastAddTerrain.Type != terrainType)
						{
							folder = "Trans/Terrain" + LastAddTerrain.Type + "-" + terrainType;
						}
						if (LastAddTerrain.Link == "Terrains/" + folder + "/Terrain_near")
						{
							terrainPath = "Terrains/" + folder + "/Terrain_nearend";
						}
					}
				}
				else
				{
					string folder = "Type" + terrainType;
					terrainPath = "Terrains/" + folder + "/Terrain_near";
					if (LastAddTerrain != null)
					{
						if (LastAddTerrain.Type != terrainType)
						{
							folder = "Trans/Terrain" + LastAddTerrain.Type + "-" + terrainType;
						}
						if (LastAddTerrain.Link == "Terrains/" + folder + "/Terrain_far")
						{
							terrainPath = "Terrains/" + folder + "/Terrain_farend";
						}
						else
						{
							terrainPath = "Terrains/" + folder + "/Terrain_near";
						}
					}
				}
				terrainObject = Loader.Load(terrainPath, typeof(GameObject)) as GameObject;
				terrainObject = UnityEngine.Object.Instantiate(terrainObject, terrainObject.transform.position, terrainObject.transform.rotation);
				terrainObject.transform.parent = base.gameObject.transform;
				if (!TerrainList.ContainsKey(terrainPath))
				{
					TerrainList.Add(terrainPath, new List<ListOfActiveTerrain>());
				}
				// The tile is registered under its path and made LastAddTerrain, so later frames
				// move it and place the next tile from it.
				TerrainList[terrainPath].Add(new ListOfActiveTerrain());
				TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].Type = terrainType;
				TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].Link = terrainPath;
				TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].Tr = terrainObject.transform;
				TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].CurrentOffset = TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].Tr.position;
				LastAddTerrain = TerrainList[terrainPath][TerrainList[terrainPath].Count - 1];
				return;
			}
			// New keys are added to TerrainList only after this loop, since adding one during the
			// foreach would throw.
			foreach (KeyValuePair<string, List<ListOfActiveTerrain>> PathTiles in TerrainList)
			{
				for (int j = 0; j < PathTiles.Value.Count; j++)
				{
					// Each speed reward adds AdBonus percent of the base speed. For example, base
					// 2 with SpeedRewards 1 and AdBonus 10 gives 2 + 0.02 × 10 = 2.2.
					float speed = SettingsGlobal.Instance.TerrainMovementSpeed + SettingsGlobal.Instance.TerrainMovementSpeed / 100f * (ADSMain.ADSData.SpeedRewards * SettingsGlobal.Instance.AdBonus);
					PathTiles.Value[j].CurrentOffset.x -= Time.deltaTime * speed;
					PathTiles.Value[j].Tr.position = PathTiles.Value[j].CurrentOffset;
					// Past x = -24.5 the tile is parked, inactive, in DesabledTerrainList under
					// its Link, so the same piece can be reused.
					if (PathTiles.Value[j].Tr.position.x <= -24.5f)
					{
						if (!DesabledTerrainList.ContainsKey(PathTiles.Value[j].Link))
						{
							DesabledTerrainList.Add(PathTiles.Value[j].Link, new List<GameObject>());
						}
						DesabledTerrainList[PathTiles.Value[j].Link].Add(PathTiles.Value[j].Tr.gameObject);
						PathTiles.Value[j].Tr.gameObject.SetActive(false);
						Debug.Log("Add D Terrain " + PathTiles.Value[j].Link);
						PathTiles.Value.Remove(PathTiles.Value[j]);
					}
				}
			}
			// Tiles sit 40 units apart, so the new tile appears at about x = 24.6 when the newest
			// reaches -15.4.
			if (LastAddTerrain.Tr.position.x <= -15.4f)
			{
				GameObject terrainObject = null;
				int cityId = 0;
				for (int k = 0; k < SettingsGlobal.Instance.CitiesList.Count; k++)
				{
					if (k > 0)
					{
						if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == 1)
						{
							int prevDistance = SettingsGlobal.Instance.CitiesList[k - 1].DistanceFromStart;
							int nextDistance = SettingsGlobal.Instance.CitiesList[k].DistanceFromStart;
							int midDistance = (nextDistance - prevDistance) / 2 + prevDistance;
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < midDistance)
							{
								break;
							}
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= midDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= nextDistance)
							{
								cityId = SettingsGlobal.Instance.CitiesList[k].ID;
								break;
							}
						}
						else if (CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection == -1)
						{
							int prevDistance = SettingsGlobal.Instance.CitiesList[k - 1].DistanceFromStart;
							int nextDistance = SettingsGlobal.Instance.CitiesList[k].DistanceFromStart;
							int midDistance = (nextDistance - prevDistance) / 2 + prevDistance;
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > midDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < nextDistance)
							{
								cityId = SettingsGlobal.Instance.CitiesList[k].ID;
								break;
							}
							if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart <= midDistance && CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart > prevDistance)
							{
								cityId = SettingsGlobal.Instance.CitiesList[k - 1].ID;
								break;
							}
						}
					}
					if (CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart >= SettingsGlobal.Instance.CitiesList[k].DistanceFromStart)
					{
						cityId = SettingsGlobal.Instance.CitiesList[k].ID;
					}
				}
				int terrainType = SettingsGlobal.Instance.CitiesDictionary[cityId].TerrainType;
				int distanceToCity = CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart - SettingsGlobal.Instance.CitiesDictionary[cityId].DistanceFromStart;
				if (distanceToCity > 700 || distanceToCity < -700)
				{
					string folder = "Type" + terrainType;
					terrainPath = "Terrains/" + folder + "/Terrain_far";
					if (LastAddTerrain != null)
					{
						// The last tile's link is matched in its own type's folder; on a type
						// change every next piece comes from the transition folder.
						string lastFolder = "Terrains/Type" + LastAddTerrain.Type;
						// Type records the new terrain type even for a transition tile, so one
						// transition piece is placed per change and the next tile sees matching
						// types.
						if (LastAddTerrain.Type != terrainType)
						{
							folder = "Trans/Terrain" + LastAddTerrain.Type + "-" + terrainType;
							terrainPath = "Terrains/" + folder + "/Terrain_far";
						}
						// End pieces join runs: a far tile after near becomes nearend, and after
						// farend it becomes near. For example, a last link of
						// Terrains/Type1/Terrain_near with type 2 now gives
						// Terrains/Trans/Terrain1-2/Terrain_nearend.
						if (LastAddTerrain.Link == lastFolder + "/Terrain_near")
						{
							terrainPath = "Terrains/" + folder + "/Terrain_nearend";
						}
						if (LastAddTerrain.Link == lastFolder + "/Terrain_farend")
						{
							terrainPath = "Terrains/" + folder + "/Terrain_near";
						}
					}
				}
				else
				{
					string folder = "Type" + terrainType;
					terrainPath = "Terrains/" + folder + "/Terrain_near";
					if (LastAddTerrain != null)
					{
						string lastFolder = "Terrains/Type" + LastAddTerrain.Type;
						if (LastAddTerrain.Type != terrainType)
						{
							folder = "Trans/Terrain" + LastAddTerrain.Type + "-" + terrainType;
							terrainPath = "Terrains/" + folder + "/Terrain_near";
						}
						// A near tile after far becomes farend, after farend becomes near, and
						// after nearend becomes farend. Transition links start with
						// Terrains/Trans, so they never match lastFolder and the defaults apply.
						if (LastAddTerrain.Link == lastFolder + "/Terrain_far")
						{
							terrainPath = "Terrains/" + folder + "/Terrain_farend";
						}
						if (LastAddTerrain.Link == lastFolder + "/Terrain_farend")
						{
							terrainPath = "Terrains/" + folder + "/Terrain_near";
						}
						if (LastAddTerrain.Link == lastFolder + "/Terrain_nearend")
						{
							terrainPath = "Terrains/" + folder + "/Terrain_farend";
						}
					}
				}
				// A pooled copy of the same path is preferred over loading, placed 40 units right
				// of the newest tile; destroyed entries met during the scan are dropped.
				if (DesabledTerrainList.ContainsKey(terrainPath) && DesabledTerrainList[terrainPath].Count > 0)
				{
					for (int l = 0; l < DesabledTerrainList[terrainPath].Count; l++)
					{
						if (DesabledTerrainList[terrainPath][l] != null)
						{
							terrainObject = DesabledTerrainList[terrainPath][l];
							terrainObject.transform.position = LastAddTerrain.CurrentOffset + new Vector3(40f, 0f, 0f);
							DesabledTerrainList[terrainPath].RemoveAt(l);
							break;
						}
						DesabledTerrainList[terrainPath].RemoveAt(l);
					}
				}
				if (!terrainObject)
				{
					terrainObject = Loader.Load(terrainPath, typeof(GameObject)) as GameObject;
					terrainObject = UnityEngine.Object.Instantiate(terrainObject, LastAddTerrain.CurrentOffset + new Vector3(40f, 0f, 0f), terrainObject.transform.rotation);
				}
				terrainObject.transform.parent = base.gameObject.transform;
				if (!TerrainList.ContainsKey(terrainPath))
				{
					TerrainList.Add(terrainPath, new List<ListOfActiveTerrain>());
				}
				// A new record replaces LastAddTerrain, so the next spawn measures from this tile.
				LastAddTerrain = new ListOfActiveTerrain();
				TerrainList[terrainPath].Add(LastAddTerrain);
				TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].Type = terrainType;
				TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].Link = terrainPath;
				TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].Tr = terrainObject.transform;
				TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].CurrentOffset = TerrainList[terrainPath][TerrainList[terrainPath].Count - 1].Tr.position;
				// Needed for pooled tiles, which were deactivated when parked.
				terrainObject.SetActive(true);
			}
		}
	}
}
