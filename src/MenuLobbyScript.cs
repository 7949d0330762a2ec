/*
 * Two lobby behaviours. CityBGClouds gives each listed cloud a random speed when it starts. A
 * coroutine then moves every cloud left, wrapping it from x -10 back to x 10. MilesSign, once its
 * sign reaches x 13 or less, writes the distance past the last city a single time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CityBGClouds : MonoBehaviour
{
	public List<Transform> CloudsList = new List<Transform>();
	List<CloudsClass> _CloudsList = new List<CloudsClass>();

	public Vector2 Speed;

	Vector3 TempVector = Vector3.zero;

	void Start()
	{
		for(int i = 0; i < CloudsList.Count; i++)
		{
			CloudsClass CloudsObject = new CloudsClass();
			CloudsObject.Object = CloudsList[i];
			// Speed.x is the lower bound and Speed.y the upper bound. The speed is applied per
			// step, not scaled by frame time.
			CloudsObject.Speed = Random.Range(Speed.x, Speed.y);
			_CloudsList.Add(CloudsObject);
		}

		StartCoroutine(CloudsMove());
	}

	IEnumerator CloudsMove()
	{
		while(true)
		{
			for(int i = 0; i < _CloudsList.Count; i++)
			{
				TempVector = _CloudsList[i].Object.localPosition;
				TempVector.x -= _CloudsList[i].Speed;
				// Any overshoot is dropped: x -9.8 moving at 0.5 reaches -10.3, then jumps to 10.
				if(TempVector.x <= -10) TempVector.x = 10;
				_CloudsList[i].Object.localPosition = TempVector;
			}

			for(int j = 0; j < HelpersScript.CorroutineHelper.Skiper(1f, false); j++)
			{
				yield return null;
			}
		}
	}

	public class CloudsClass
	{
		public Transform Object;
		public float Speed;
	}
}

public class MilesSign : MonoBehaviour
{
	public Text TextBoard;

	/// <summary>
	/// All instances share this field, and each Start overwrites it, so every sign checks the most
	/// recently started one.
	/// </summary>
	static Transform CurrentSignTransform = null;
	bool Loaded = false;

	void Start()
	{
		CurrentSignTransform = transform;
	}

	void Update()
	{
		if(Loaded) return;

		if(CurrentSignTransform.position.x <= 13f)
		{
			int LastCityDistance = 0;
			int NextCityDistance = 0;
			// Cities are read in list order. The last city at or before the player's distance
			// becomes LastCityDistance, which stays 0 if none has been passed. Example: cities at
			// 0, 500 and 1200 with the player at 800 give 500.
			for(int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++)
			{
				if(Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
				{
					NextCityDistance = AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
					break;
				}else LastCityDistance = AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart;
			}

			int Distance = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart - LastCityDistance;
			// Integer division truncates: 300 shows 3, and 350 also shows 3.
			TextBoard.text = (Distance / 100) + " " + TranslationEngine.Instance.Trans["Distances_Mark"];

			Loaded = true;
		}
	}
}
