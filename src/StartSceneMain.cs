/*
 * Runs the start scene: it optionally signs in to Google Play, then tries to restore the player's
 * character from the server, first by social ID and then by the stored server hash code, and
 * otherwise shows the character creator. Start and the social button both end in SocialAuthEnd,
 * which chooses between GPlayAuth, HashCodeAuth and a fresh SetCharacter. Server replies come back
 * through the callbacks passed to Request.Instance.Json. A failed social lookup falls back to
 * HashCodeAuth, and any accepted reply goes to GetCharResponse, which writes player prefs and
 * calls StartFaderIn with 2 on the town path or 3 otherwise. StartButton and Loading are toggled
 * as a pair to show whether a lookup is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Characters.Generator;
using Characters.Parameters;
using HelpersScript;
using ResourcesLoader;
using UnityEngine;
using UnityEngine.UI;
using Server;
using GooglePlayGames;
/// <summary>
/// Стартовый скрипт где всё начинается
/// </summary>
public class StartSceneMain : MonoBehaviour
{
	/// <summary>
	/// Request body serialized with JsonUtility for the "getchar" call; BySocialID is set to true
	/// only by GPlayAuth.
	/// </summary>
	public class RequestCharacter
	{
		public string Version;

		public bool BySocialID;

		public string SocialID;

		/// <summary>
		/// HashCodeAuth always overwrites this, while GPlayAuth overwrites it only when both
		/// Character_Name and ServerHashCode are stored, so otherwise "-1" is sent.
		/// </summary>
		public string ServerHashCode = "-1";//начальное знаение что бы не выдал ошибку на сервере до загрузки
	}
	/// <summary>
	/// Filled by JsonUtility, so field names must match the reply's JSON keys; a ResponseCode of 0
	/// is the only value treated as success.
	/// </summary>
	public class ResponseClass//интерфейс ответа пользователя с сервера
	{
		public int ResponseCode;

		public int AccID;

		public string param;

		public string Character_Name;

		public string Character_Gender;

		public string Character_Recipe;

		/// <summary>
		/// Saved as ServerHashCode and sent by later HashCodeAuth calls.
		/// </summary>
		public string hash;

		/// <summary>
		/// Parsed with the exact pattern "yyyy-MM-dd HH:mm:ss" in the invariant culture; ParseExact
		/// throws on any other shape.
		/// </summary>
		public string Last_Active;

		/// <summary>
		/// 0 turns SettingsGlobal.isAchievements on; any other value turns it off.
		/// </summary>
		public int isAchievements;

		/// <summary>
		/// Copied to Char_Achievements only when it is neither null nor empty.
		/// </summary>
		public string Achievements = string.Empty;
	}
	public Text VersionText;// текст под версию приложения
	public CreateCharacterScript CCS;//Скрипт контроллер создания персонажа

	public Text SocialButtonText; // текст кнопки привязки к гугл плэй
	public Button SocialButton;//Кнопка привязки к гугл плэй

	public GameObject StartButton; // кнопка старта игры
	public GameObject Loading; // индикатор загрузки

	public Vector3 CharPosition = new Vector3(0f, 4.4f, 0f);//начальная позиция персонажа чтобы не пересекался с кнопками
	Coroutine AnimLoop;
	/// <summary>
	/// Начало загрузки
	/// </summary>
	private void Start()
	{
		VersionText.text = "Version: " + Application.version;//выставляем версию приложения на экран
		// Automatic sign-in happens only when GPlayAuth is 1, which SocialAuthEnd stores after a
		// successful sign-in with a usable id; otherwise the flow goes straight to the hash-code
		// or creator path.
		if (AppSettings.PlayerPrefsLoader.HasKey("GPlayAuth") && AppSettings.PlayerPrefsLoader.GetInt("GPlayAuth") == 1)
		{
			PlayGamesPlatform.Activate();
			// The rest of the start flow waits for this callback, which then calls SocialAuthEnd.
			Social.localUser.Authenticate(delegate (bool success)
			{
				if (success)
				{
					Debug.Log("GPlay Auth Success");
				}
				if (!success)
				{
					Debug.Log("GPlay Auth Failure");
				}
				SocialAuthEnd(success);
			});
		}
		else
		{
			SocialAuthEnd(success: false);
		}
	}
	/// <summary>
	/// привязать гугл плэй к аккаунту (кнопка)
	/// </summary>
	public void ConnectSocialByButton()
	{
		// Hidden and shown before sign-in; SocialAuthEnd restores them on failure, and
		// SetCharacter restores them on the creator path.
		StartButton.SetActive(false);
		Loading.SetActive(true);
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(delegate (bool success)
		{
			if (success)
			{
				Debug.Log("GPlay Auth Success");
			}
			if (!success)
			{
				Debug.Log("GPlay Auth Failure");
			}
			SocialAuthEnd(success);
		});
	}
	/// <summary>
	/// Завершение авторизации GooglePlay
	/// </summary>
	/// <param name="success"></param>
	public void SocialAuthEnd(bool success)
	{
		// "0" means no usable social id; it stays so after a failed sign-in or when the id equals
		// the literal checked below.
		string param = "0";
		if (success)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("GPlayConnect", "Success");
			AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
			// Only other ids mark the button as connected and store GPlayAuth, so a success with
			// this id continues like a failure in the branch choice below.
			if (Social.localUser.id != "1000")
			{
				SocialButtonText.text = TranslationEngine.Instance.Trans["Connected_With"];
				SocialButton.interactable = false;
				AppSettings.PlayerPrefsLoader.SetInt("GPlayAuth", 1);
				param = Social.localUser.id;
			}
		}
		else
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("GPlayConnect", "False");
			AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
			// The start button comes back at once, even though a hash-code lookup may still
			// follow.
			StartButton.SetActive(true);
			Loading.SetActive(false);
		}
		// Example: success with id "123" leads to GPlayAuth("123"); a failed sign-in with
		// Character_Name and ServerHashCode saved leads to HashCodeAuth; with neither, the creator
		// opens.
		if (success && param != "0" && param != "1000")
		{
			GPlayAuth(param);
		}
		else if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name") && AppSettings.PlayerPrefsLoader.HasKey("ServerHashCode"))
		{
			HashCodeAuth();
		}
		else
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("LoadCreator", "Loaded");
			AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
			SetCharacter();
			FaderMain.Instance.StartFaderOut();
		}
		// Started once, on the first pass through this method; a later button press keeps it.
		if (AnimLoop == null)
			AnimLoop = StartCoroutine(AnimRandomizer());
	}
	/// <summary>
	///Метод авторизации на сервере через Gplay
	/// </summary>
	/// <param name="SocialUserID"></param>
	private void GPlayAuth(string SocialUserID)
	{
		RequestCharacter requestCharacter = new RequestCharacter();
		requestCharacter.Version = Application.version;
		requestCharacter.BySocialID = true;
		requestCharacter.SocialID = SocialUserID;
		// The hash is attached only when a character was saved locally; otherwise the default "-1"
		// goes out.
		if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name") && AppSettings.PlayerPrefsLoader.HasKey("ServerHashCode"))
		{
			requestCharacter.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");
		}
		string Json = JsonUtility.ToJson(requestCharacter);
		// The reply arrives later in GPlayAuthResponse.
		Request.Instance.Json("getchar", Json, GPlayAuthResponse);
	}
	/// <summary>
	/// Возврат ответа от сервера при авторизации через Gplay
	/// </summary>
	/// <param name="s"></param>
	public void GPlayAuthResponse(string s)
	{
		// An "error" reply or a nonzero ResponseCode falls back to HashCodeAuth, which opens the
		// creator itself when nothing is stored.
		if (s != "error")
		{
			ResponseClass responseClass = JsonUtility.FromJson<ResponseClass>(s);
			if (responseClass.ResponseCode == 0)
			{
				GetCharResponse(responseClass);
				return;
			}
		}
		HashCodeAuth();
	}
	/// <summary>
	/// Авторизация на сервере с HashCode
	/// </summary>
	private void HashCodeAuth()
	{
		// The keys are checked again because GPlayAuthResponse reaches this method without
		// SocialAuthEnd's check.
		if (AppSettings.PlayerPrefsLoader.HasKey("Character_Name") && AppSettings.PlayerPrefsLoader.HasKey("ServerHashCode"))
		{
			RequestCharacter requestCharacter = new RequestCharacter();
			requestCharacter.Version = Application.version;
			requestCharacter.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");
			string Json = JsonUtility.ToJson(requestCharacter);
			Request.Instance.Json("getchar", Json, HashCodeAuthResponse);
		}
		else
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("LoadCreator", "Loaded");
			AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
			SetCharacter();
			FaderMain.Instance.StartFaderOut();
		}
	}
	/// <summary>
	/// Ответ от сервера при авторизации с HashCode
	/// </summary>
	/// <param name="s"></param>
	public void HashCodeAuthResponse(string s)
	{
		// A nonzero ResponseCode calls SoftClear and opens the creator; an "error" reply instead
		// loads from local prefs through GetCharResponse with LoadLocal set, keeping the saved
		// character.
		if (s != "error")
		{
			ResponseClass responseClass = JsonUtility.FromJson<ResponseClass>(s);
			if (responseClass.ResponseCode == 0)
			{
				GetCharResponse(responseClass);
				return;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("LoadCreator", "Loaded");
			AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
			AppSettings.PlayerPrefsLoader.SoftClear();
			SetCharacter();
			FaderMain.Instance.StartFaderOut();
		}
		else
		{
			GetCharResponse(null, LoadLocal: true);
		}
	}
	/// <summary>
	/// Сборка и сохранения пользователя по ответу от сервера
	/// </summary>
	/// <param name="Response"></param>
	public void GetCharResponse(ResponseClass Response, bool LoadLocal = false)
	{
		// With LoadLocal true, Response is never read, so null is accepted and only the prefs
		// already stored decide the scene.
		bool keepLocalHero = false;
		if (!LoadLocal)
		{
			if (AppSettings.PlayerPrefsLoader.HasKey("DataLastSave") && Response.Last_Active != "0001-01-01 00:00:00")
			{
				// Both strings must match their formats exactly, or ParseExact throws; the local
				// format comes from DefaultDateTimeStringFormat.
				DateTime serverLastActive = DateTime.ParseExact(Response.Last_Active, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				DateTime localLastSave = DateTime.ParseExact(AppSettings.PlayerPrefsLoader.GetString("DataLastSave"), AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
				// If the server's last activity is earlier than the local save, the local hero and
				// parameters are kept instead of overwritten.
				if (DateTime.Compare(serverLastActive, localLastSave) < 0)
				{
					keepLocalHero = true;
				}
			}
			// Hash, account ID and the achievements flag always come from the server, even when
			// the hero fields stay local.
			AppSettings.PlayerPrefsLoader.SetString("ServerHashCode", Response.hash);
			AppSettings.PlayerPrefsLoader.SetInt("Character_ID", Response.AccID);
			if (Response.isAchievements == 0)
			{
				AppSettings.SettingsGlobal.Instance.isAchievements = true;
			}
			else
			{
				AppSettings.SettingsGlobal.Instance.isAchievements = false;
			}
			if (!keepLocalHero)
			{
				AppSettings.PlayerPrefsLoader.SetString("Character_Name", Response.Character_Name);
				AppSettings.PlayerPrefsLoader.SetString("Character_Gender", Response.Character_Gender);
				AppSettings.PlayerPrefsLoader.SetString("Character_Recipe", Response.Character_Recipe);
				AppSettings.PlayerPrefsLoader.SetString("Character_Parameters", Response.param);
				if (Response.Achievements != null && Response.Achievements != string.Empty)
				{
					AppSettings.PlayerPrefsLoader.SetString("Char_Achievements", Response.Achievements);
				}
			}
		}

		// The scene choice reads prefs rather than Response, so it serves both fresh server data
		// and the LoadLocal path.
		if (AppSettings.PlayerPrefsLoader.HasKey("Character_Parameters"))
		{
			ParametersClass.Parameters parameters = JsonUtility.FromJson<ParametersClass.Parameters>(AppSettings.PlayerPrefsLoader.GetString("Character_Parameters"));
			// A distance of zero or below, e.g. -5, becomes 0 with direction 1 before the city
			// check.
			if (parameters.DistanceFromStart <= 0)
			{
				parameters.DistanceFromStart = 0;
				parameters.WalkingDirection = 1;
			}
			bool inCity = false;
			// Only an exact match with a city's DistanceFromStart counts as being in a city; any
			// point between cities goes to the fight path.
			for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++)
			{
				if (parameters.DistanceFromStart == AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
				{
					inCity = true;
					break;
				}
			}
			if (inCity)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("CharacterLoaded", "StartTown");
				AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
				FaderMain.Instance.StartFaderIn(2);
			}
			else
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("CharacterLoaded", "StartFight");
				AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
				FaderMain.Instance.StartFaderIn(3);
			}
		}
		else
		{
			// No saved parameters means there is no character to resume, so prefs are soft-cleared
			// and the creator opens.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("LoadCreator", "Loaded");
			AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
			AppSettings.PlayerPrefsLoader.SoftClear();
			SetCharacter();
			FaderMain.Instance.StartFaderOut();
		}
	}
	/// <summary>
	/// создание нового и установка выбранного персонажа
	/// </summary>
	/// <param name="Gender"></param>
	public void SetCharacter(string Gender = "Male")
	{
		// A body of the other gender is removed by destroying its parent object, so the body must
		// sit under the spawned prefab root.
		if (GeneratorMain.LastBody != null && GeneratorMain.LastBody.Recipe.Gender.ToString() != Gender)
		{
			UnityEngine.Object.Destroy(GeneratorMain.LastBody.transform.parent.gameObject);
			GeneratorMain.LastBody = null;
		}
		if (GeneratorMain.LastBody == null)
		{
			// The prefab path is built from the gender, e.g. "Player/MalePlayer" for the default
			// argument.
			GameObject prefab = Loader.Load("Player/"+Gender+"Player", typeof(GameObject)) as GameObject;
			GameObject player = UnityEngine.Object.Instantiate(prefab);
			player.transform.position = CharPosition;
			// A random appearance is generated first and LoadRecipe follows it.
			GeneratorMain.RandomGenerate();
			GeneratorMain.LoadRecipe();
		}
		// The start button and loading indicator are reset every time, whether a body was created
		// or kept.
		StartButton.SetActive(true);
		Loading.SetActive(false);
	}
	/// <summary>
	/// отрисовка анимаций в интерфейсе создания персонажа
	/// </summary>
	/// <returns></returns>
	private IEnumerator AnimRandomizer()
	{
		// Loops for as long as the coroutine runs: Reset, Run(1), Reset, Punch(1), with a wait of
		// Skiper(5f) frames after each step. LastBody is checked before every call because
		// SetCharacter can destroy or replace it in between.
		while (true)
		{
			if (GeneratorMain.LastBody)
			{
				GeneratorMain.LastBody.AnimatorEvents.Reset();
			}
			int i = 0;
			// Skiper is called again on each loop check, so the wait length follows its current
			// result.
			while (i < CorroutineHelper.Skiper(5f))
			{
				yield return null;
				i++;
			}
			if (GeneratorMain.LastBody)
			{
				GeneratorMain.LastBody.AnimatorEvents.Run(1);
			}
			for (int j = 0; j < CorroutineHelper.Skiper(5f); j++)
			{
				yield return null;
			}
			if (GeneratorMain.LastBody)
			{
				GeneratorMain.LastBody.AnimatorEvents.Reset();
			}
			for (int j = 0; j < CorroutineHelper.Skiper(5f); j++)
			{
				yield return null;
			}
			if (GeneratorMain.LastBody)
			{
				GeneratorMain.LastBody.AnimatorEvents.Punch(1);
			}
			for (int j = 0; j < CorroutineHelper.Skiper(5f); j++)
			{
				yield return null;
			}
		}
	}
	/// <summary>
	/// Вызов события создания персонажа для метрики (вызывается по нажатию кнопки "играть", "продолжить", "сменить пол")
	/// </summary>
	/// <param name="Event"></param>
	public void OptionsButtonYMEvent(string Event)
	{
		// Every metric here goes under the "CharacterCreator" event with the key "OptionsEvent".
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("OptionsEvent", Event);
		AppMetricaStratum.am_Stratum.Event("CharacterCreator", dictionary);
	}
}
