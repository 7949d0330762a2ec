/*
 * Sets up the city scene. It clamps the player's position, refills health, and picks the current
 * city by distance to load its background. It then records the city for achievements and
 * analytics, saves the character and schedules notifications. A coroutine keeps checking how long
 * ago the last coin-loss event ran and, once three hours or more have passed, takes a share of the
 * player's coins.
 */
using ADS;
using AppMetricaStratum;
using AppSettings;
using AchievementsSystem;
using AchievementsSystem.Classes;
using Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UI.EventMessage;
using UnityEngine;
using UnityEngine.UI;
using ResourcesLoader;
using ClickerSystem;
using TutorialSystem;
using NotificationSystem;

public class CitySceneScript : MonoBehaviour
{
    public Transform UICanvas;

    void Awake()
    {
        // Negative distances are clamped to 0 and the walking direction is set to 1 in Awake,
        // before Start reads the distance for the city lookup.
        if(Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart < 0)
        {
           Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart = 0;
        }                
        Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.WalkingDirection = 1;
    }

    void Start()
    {
        Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health = Characters.Calculations.MaxHealth.Calculate(Characters.CharactersStorage.Instance.PlayerCharParams);

        FaderMain.Instance.StartFaderOut();

        // Cities with IsAvailable 0 are skipped, and the first available city at the player's
        // distance wins. With no match, CityId ends as the last available city's ID, or 1 when
        // none is available.
        int CityId = 1;
        for (int i = 0; i < SettingsGlobal.Instance.CitiesList.Count; i++)
        {
            if (SettingsGlobal.Instance.CitiesList[i].IsAvailable == 0)
                continue;

            CityId = SettingsGlobal.Instance.CitiesList[i].ID;
            if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart == SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                break;
        }

        GameObject backgroundPref = Loader.Load("CityBackgrounds/" + SettingsGlobal.Instance.CitiesDictionary[CityId].BackgroundImage, typeof(GameObject)) as GameObject;
        Instantiate(backgroundPref, backgroundPref.transform.position, backgroundPref.transform.rotation);
        
        AchievementsMain.AddAchiveValue(AchievementsPrefs.AcivementType.CityAchive, CityId, 1);
        AchievementsMain.GenerateTempAchivements();
        Characters.CharactersStorage.SaveLocalCharParameters();

        NotificationSystemMain.SetNotifications();

        if (!TutorialSystemUpdater.Instance.Steps[0].StepComplete)
        {
            TutorialSystemUpdater.Instance.TutorialStep(0);
        }

        // The no-reward ad is shown only when no tutorial step block is active.
        if (TutorialSystemUpdater.Instance.StepBlock == null)
        {
            ADSMain.ShowNoRewardAd();
        }

        // Sends an InGame analytics event with Towns set to enter_id_ plus the city ID, for
        // example enter_id_3.
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        eventParameters.Add("Towns", "enter_id_" + CityId);
        am_Stratum.Event("InGame", eventParameters);

        StartCoroutine(CheckTime());
    }

    public void SoundAudio(string Sound)
    {
        AudioMain.PlaySound(Sound);
    }

    public void UIAudio(string Sound)
    {
        AudioMain.PlayUISound(Sound);
    }

    IEnumerator CheckTime()
    {
        while (true)
        {
            // Nothing happens until LastEventOccured holds a non-empty time; this loop never fills
            // it from empty and only moves an existing stamp forward.
            if (PlayerPrefsLoader.HasKey("LastEventOccured") && PlayerPrefsLoader.GetString("LastEventOccured") != string.Empty)
            {
                DateTime lastEvent = DateTime.ParseExact(PlayerPrefsLoader.GetString("LastEventOccured"), SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                DateTime currentTime = DateTime.UtcNow.ToUniversalTime();
                TimeSpan diffTime = currentTime.Subtract(lastEvent);

                if (diffTime.TotalHours >= 3)
                {
                    // Coins is an integer, so Coins / 100 truncates; the loss is 1% per whole hour
                    // elapsed, capped at 25%. For example, 10000 coins after 5 hours lose 100 * 5
                    // = 500, while after 30 hours the 3000 exceeds the cap and 2500 is taken.
                    int coinsWaste = Mathf.RoundToInt((Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins / 100) * (int)diffTime.TotalHours);

                    // Losses of 99 or fewer are not taken; for example, 1000 coins after 3 hours
                    // would lose 30. The stamp below is still moved forward, so those hours are
                    // forgiven.
                    if(coinsWaste > 99)
                    {
                        if(coinsWaste > ((Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins / 100) * 25))
                        {
                            coinsWaste = (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins / 100 ) * 25;
                        }

                        Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins -= coinsWaste;
                        if(Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins < 0)
                        {
                            Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins = 0;
                        }

                        string messageStr = TranslationEngine.Instance.Trans["UI_Event_Text_LostCoins"];
                        // The message shows the loss divided by 100 with integer division, so for
                        // example 2500 shows 25.
                        messageStr = messageStr.Replace("{Coins}", "<color=red>" + Mathf.RoundToInt(coinsWaste / 100).ToString() + "</color>");
                        EventMessageMain.Open(messageStr, "UI/CoinsBonusIcon", false);
                    }                    

                    PlayerPrefsLoader.SetString("LastEventOccured", currentTime.ToString(SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture));
                }
            }
            
            // Waits the frame count Skiper(15, true) returns before checking again.
            for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(15, true); i++)
                yield return null;
        }
    }
}
