/*
 * Drives the arena screen. On start it restores the saved arena state from player prefs and asks
 * the server for fresh data when that state is missing or at least 15 minutes old. It then fills
 * the season, wins, league, ranked opponent list and reward texts from that state. ArenaInfo holds
 * the current state and ArenaInfoOld the state before the latest refresh; LoadData compares their
 * leagues to decide on the achievement, the new-league window and a follow-up request. Update
 * counts down to the group rotation time and asks again once it passes. The opponent search spends
 * item 12 and saves the found rivals before fading to the fight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using ResourcesLoader;
using TutorialSystem;

public class ArenaMainSceneScript : MonoBehaviour
{
    public Text SeasonLabel;
    public Text WinsLabel;
    public Image LeagueImage;
    public Text LeagueNumber;
    public Text RotationTimer;
    public Transform OpponentsContent;
    public Arena.UI.OpponentElement OpponentsPrefab;

    /// <summary>
    /// State before the most recent refresh; only its League is read, in LoadData, to detect a
    /// league change.
    /// </summary>
    Arena.Classes.ArenaClass ArenaInfoOld;
    Arena.Classes.ArenaClass ArenaInfo;    

    /// <summary>
    /// Seconds left until Update next redraws the rotation timer; it is reset to 1 after each
    /// redraw.
    /// </summary>
    float timer = 1f;

    /// <summary>
    /// Maps each opponent's GPlayID to the icon in that opponent's row, so profile images from
    /// Social.LoadUsers land in the right row; it is cleared and rebuilt on every LoadData.
    /// </summary>
    Dictionary<string, RawImage> IconSlotDictionary = new Dictionary<string, RawImage>();

    /// <summary>
    /// Profiles from the last LoadUsers callback, polled by WaitForImages until their images
    /// arrive.
    /// </summary>
    IUserProfile[] loadedUsers;

    void Awake()
    {
        // Registers this instance in Arena.ArenaMain.MainScript during Awake, which runs before
        // any Start.
        Arena.ArenaMain.MainScript = this;        
    }

    private void Start()
    {
        // Refills health to the computed maximum on entering the arena.
        int maxHealth = Characters.Calculations.MaxHealth.Calculate(Characters.CharactersStorage.Instance.PlayerCharParams);
        Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health = maxHealth;

        // Picks the first city whose DistanceFromStart equals the player's. With no match CityId
        // ends as the last city's ID, and with an empty list it stays 0, which is then looked up
        // in CitiesDictionary.
        int CityId = 0;
        for (int i = 0; i < AppSettings.SettingsGlobal.Instance.CitiesList.Count; i++)
        {
            CityId = AppSettings.SettingsGlobal.Instance.CitiesList[i].ID;
            if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.DistanceFromStart == AppSettings.SettingsGlobal.Instance.CitiesList[i].DistanceFromStart)
                break;
        }

        GameObject backgroundPref = Loader.Load("CityBackgrounds/" + AppSettings.SettingsGlobal.Instance.CitiesDictionary[CityId].BackgroundImage, typeof(GameObject)) as GameObject;
        Instantiate(backgroundPref, backgroundPref.transform.position, backgroundPref.transform.rotation);

        // On a first visit a fresh ArenaClass is saved right away, so the key exists for later
        // reads.
        if (!AppSettings.PlayerPrefsLoader.HasKey("Arena_Info"))
        {
            ArenaInfo = new Arena.Classes.ArenaClass();
            AppSettings.PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(ArenaInfo));
        }            
        else
        {
            ArenaInfo = JsonUtility.FromJson<Arena.Classes.ArenaClass>(AppSettings.PlayerPrefsLoader.GetString("Arena_Info"));
        }           

        // ParseExact throws a FormatException if the stored text doesn't match
        // DefaultDateTimeStringFormat exactly.
        DateTime lastGetInfo = DateTime.ParseExact(ArenaInfo.LastGetInfo, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
        DateTime currentTime = DateTime.UtcNow.ToUniversalTime();

        TimeSpan timeSpan = currentTime.Subtract(lastGetInfo);

        // A refresh is made when the stored time is the literal minimum-date text or is at least
        // 15 minutes old. For example, a 20-minute-old save sends a request, while a 10-minute-old
        // one is shown as stored.
        if (ArenaInfo.LastGetInfo == "0001-01-01 00:00:00" || timeSpan.TotalMinutes >= 15)
        {
            RequestData();
        }
        else
        {
            // Parses the saved JSON a second time, so ArenaInfoOld and ArenaInfo are two separate
            // objects with equal values; their leagues match, so LoadData shows no league change
            // on this path.
            Arena.Classes.ArenaClass ArenaOldTemp = JsonUtility.FromJson<Arena.Classes.ArenaClass>(AppSettings.PlayerPrefsLoader.GetString("Arena_Info"));
            ArenaInfoOld = ArenaInfo;
            ArenaInfo = ArenaOldTemp;            

            LoadData();
        }           

        // Only the first incomplete one of tutorial steps 0 and 1 is started.
        if (!TutorialSystemUpdater.Instance.Steps[0].StepComplete)
        {
            TutorialSystemUpdater.Instance.TutorialStep(0);
        }
        else if (!TutorialSystemUpdater.Instance.Steps[1].StepComplete)
        {
            TutorialSystemUpdater.Instance.TutorialStep(1);
        }
    }

    void RequestData()
    {
        // Sends the saved server hash and the current win count to getarena; the reply arrives in
        // ArenaInfoResponse.
        Arena.Classes.ArenaInfoRequest RequestObj = new Arena.Classes.ArenaInfoRequest();
        RequestObj.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");
        RequestObj.Wins = ArenaInfo.Wins;

        Server.Request.Instance.Json("getarena", JsonUtility.ToJson(RequestObj), ArenaInfoResponse);
    }

    public void ArenaInfoResponse(string s)
    {
        // Any reply other than a status-0 arena object, including the literal "error", sends the
        // player back through ReturnToCity.
        if (s != "error")
        {
            var response = JsonUtility.FromJson<Arena.Classes.ArenaClass>(s);
            if (response.status == 0)
            {
                // Stamps the reply with the current UTC time, so Start can tell its age on the
                // next visit.
                response.LastGetInfo = DateTime.UtcNow.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                
                // The reply holds no rivals: those a search found and stored stay for the fight.
                response.OpponentsForFight = ArenaInfo.OpponentsForFight;
                // The replaced state becomes ArenaInfoOld before LoadData runs, so a league change
                // from the server is noticed.
                ArenaInfoOld = ArenaInfo;
                ArenaInfo = response;

                // GroupRotationDate arrives as seconds from now. It is turned into an absolute UTC
                // time string and then zeroed, so Update reads only GroupRotationLocalDate; for
                // example, 3600 becomes now plus one hour.
                DateTime rotationTime = DateTime.UtcNow.AddSeconds(ArenaInfo.GroupRotationDate).ToUniversalTime();
                ArenaInfo.GroupRotationLocalDate = rotationTime.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                ArenaInfo.GroupRotationDate = 0;

                LoadData();

                // Saved after LoadData so its changes, such as the season reset of Wins and the
                // cleared Rewards, are stored too.
                AppSettings.PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(ArenaInfo));
            }
            else
            {
                ReturnToCity();
            }
        }
        else
        {
            ReturnToCity();
        }
    }

    public void LoadData()
    {
        // Season and league are shown as Roman numerals, so for example season 4 reads IV.
        SeasonLabel.text = TranslationEngine.Instance.Trans["UI_Label_Season"] + " " + HelpersScript.IntToRoman.Convert(ArenaInfo.Season);
        WinsLabel.text = TranslationEngine.Instance.Trans["UI_Label_Wins"] + " " + ArenaInfo.Wins;        

        Sprite leagueSprite = Loader.Load("LeagueIcons/League_" + ArenaInfo.League, typeof(Sprite)) as Sprite;
        LeagueImage.sprite = leagueSprite;
        LeagueNumber.text = HelpersScript.IntToRoman.Convert(ArenaInfo.League);

        // Removes the rows from the last fill but keeps the template. Destroy takes effect at the
        // end of the frame, so indexing the children while destroying them still visits every one.
        for (int i = 0; i < OpponentsContent.childCount; i++)
        {
            Transform child = OpponentsContent.GetChild(i);

            if (child == OpponentsPrefab.transform)
                continue;

            Destroy(child.gameObject);
        }

        List<string> loadIds = new List<string>();
        IconSlotDictionary.Clear();
        for (int i = 0; i < ArenaInfo.Opponents.Count; i++)
        {
            // name
            OpponentsPrefab.Position.text = HelpersScript.IntToRoman.Convert(i + 1);
            OpponentsPrefab.Name.text = ArenaInfo.Opponents[i].Name;

            // The top three rows get a cup: index 0 gold, 1 silver and 2 bronze. From index 3 on,
            // the cup icon is made fully transparent.
            if (i < 3)
            {
                string cupName = "Cup_Gold";
                if (i == 1)                
                    cupName = "Cup_Silver";                

                if (i == 2)
                    cupName = "Cup_Bronze";

                Sprite cupSprite = Loader.Load("UI/" + cupName, typeof(Sprite)) as Sprite;

                OpponentsPrefab.CupIcon.sprite = cupSprite;
                OpponentsPrefab.CupIcon.color = Color.white;
            }
            else
            {
                OpponentsPrefab.CupIcon.color = Color.clear;
            }

            var opponentRow = Instantiate(OpponentsPrefab.gameObject);
            // The clone is parented to the list and its scale reset to one.
            opponentRow.transform.parent = OpponentsContent;
            opponentRow.transform.localScale = Vector3.one;

            var opponentScript = opponentRow.GetComponent<Arena.UI.OpponentElement>();            

            // google Icon
            if(ArenaInfo.Opponents[i].GPlayID != "None" && ArenaInfo.Opponents[i].GPlayID != "0")
            {
                loadIds.Add(ArenaInfo.Opponents[i].GPlayID);
                IconSlotDictionary.Add(ArenaInfo.Opponents[i].GPlayID, opponentScript.Icon);
            }

            opponentRow.SetActive(true);
        }
        
        // Profiles are requested only for a signed-in local user with a non-empty ID list;
        // otherwise the rows keep the template's icon.
        if(Social.localUser.authenticated && loadIds.Count > 0)
        {
            Social.LoadUsers(loadIds.ToArray(), UsersLoadedCallback);
        }

        if (ArenaInfo.PossibleRewards != null)
        {
            for (int i = 0; i < ArenaInfo.PossibleRewards.Count; i++)
            {
                // Each reward fills the UILeagueRewards element with the same index, so Elements
                // needs at least as many entries as PossibleRewards. Coins are shown divided by
                // 100, so for example 2500 shows +25.
                Arena.ArenaMain.UILeagueRewards.Elements[i].BricksText.text = "+" + ArenaInfo.PossibleRewards[i].Bricks;
                Arena.ArenaMain.UILeagueRewards.Elements[i].CoinsText.text = "+" + Mathf.RoundToInt(ArenaInfo.PossibleRewards[i].Coins / 100);
                Arena.ArenaMain.UILeagueRewards.Elements[i].EmeraldsText.text = "+" + ArenaInfo.PossibleRewards[i].Emeralds;
            }
        }

        // Records the league for achievements whenever it differs from the league before this
        // refresh.
        if (ArenaInfoOld.League != ArenaInfo.League)
        {
            AchievementsSystem.AchievementsMain.AddAchiveValue(AchievementsSystem.Classes.AchievementsPrefs.AcivementType.ArenaLeague, ArenaInfo.League, 1);
        }
            

        // A season-start flag resets wins to 0, clears the flag and saves at once, so the reset
        // isn't applied twice.
        if (ArenaInfo.NewSeasonStart == 1)
        {
            ArenaInfo.Wins = 0;
            ArenaInfo.NewSeasonStart = 0;
            WinsLabel.text = TranslationEngine.Instance.Trans["UI_Label_Wins"] + " " + ArenaInfo.Wins;
            AppSettings.PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(ArenaInfo));
        }

        // Only one outcome is handled, and season rewards take priority over a league change. Both
        // the reward window and the new-league window are skipped while a tutorial step block is
        // active.
        if (ArenaInfo.Rewards != null && ArenaInfo.Rewards.status == 1)
        {
            if(TutorialSystemUpdater.Instance.StepBlock == null)
                Arena.ArenaMain.UINewSeason.ShowWin(ArenaInfo.Season, ArenaInfo.Rewards.League, ArenaInfo.Rewards.Bricks, ArenaInfo.Rewards.Coins, ArenaInfo.Rewards.Emeralds);

            // Rewards is cleared so the window isn't shown again; ArenaInfoResponse saves this
            // after LoadData returns.
            ArenaInfo.Rewards = null;
            FaderMain.Instance.StartFaderOut();
        }   
        else if(ArenaInfoOld.League != ArenaInfo.League)
        {
            if (TutorialSystemUpdater.Instance.StepBlock == null)
                Arena.ArenaMain.UINewLeague.ShowWin(ArenaInfo.League);

            // No fade-out happens in this branch. The follow-up reply calls LoadData again with
            // ArenaInfoOld now holding the new league, so as long as the league stays the same,
            // that pass reaches the final branch and fades out.
            RequestData();
        }
        else
        {
            FaderMain.Instance.StartFaderOut();
        }
    }

    private void UsersLoadedCallback(IUserProfile[] users)
    {
        // Keeps the profiles and starts polling for their images, which can arrive later than the
        // profiles.
        loadedUsers = users;
        StartCoroutine(WaitForImages());
    }

    IEnumerator WaitForImages()
    {
        // Waits the frame count Skiper(1.0f) returns, then walks the profiles in order. The first
        // profile without an image ends the pass, and the whole pass restarts after the next wait,
        // so icons already set are set again. The loop ends only once every image is present.
        while (true)
        {
            for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(1.0f); i++)
            {
                yield return null;
            }

            bool end = true;
            for (int a = 0; a < loadedUsers.Length; a++)
            {
                if (loadedUsers[a].image == null)
                {
                    end = false;
                    break;
                }

                // Finds the row by profile id, the same key LoadData stored.
                IconSlotDictionary[loadedUsers[a].id].texture = loadedUsers[a].image;

                for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(1.0f); i++)
                {
                    yield return null;
                }
            }

            if (end)
                break;
        }
    }    

    public void Update()
    {
        // Counts real time down, so the body below runs about once per second rather than every
        // frame.
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            timer = 1f;

            // ParseExact throws if GroupRotationLocalDate isn't in DefaultDateTimeStringFormat.
            DateTime rotationTime = DateTime.ParseExact(ArenaInfo.GroupRotationLocalDate, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            TimeSpan timeLeft = rotationTime.Subtract(DateTime.UtcNow.ToUniversalTime());
            
            // Once the rotation time has passed, a new getarena request goes out on every tick
            // until a reply stores a later rotation time.
            if (DateTime.UtcNow > rotationTime)
            {
                RequestData();
            }
            else
            {
                // Under a minute the timer shows "<1m". Under 24 hours it shows hh:mm:ss, so 3 h 5
                // min 9 s reads 03:05:09. Longer spans show days and hours, so for example it
                // reads 2 days 5 hours.
                if (timeLeft.TotalSeconds < 60)
                {
                    RotationTimer.text = "<1m";
                }
                else
                {
                    string timeText = string.Empty;                    
                    if (timeLeft.TotalHours < 24)
                    {
                        timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds, timeLeft.Milliseconds);
                    }
                    else
                    {
                        timeText = timeLeft.Days + " days " + timeLeft.Hours + " hours";
                    }
                    RotationTimer.text = timeText;
                }                  
            }

            ArenaInfo.GroupRotationDate--;
        }
    }

    public void ReturnToCity()
    {
        // Leaves through FaderMain.StartFaderIn(2); every failed arena reply ends up here.
        FaderMain.Instance.StartFaderIn(2);
    }

    public void SoundAudio(string Sound)
    {
        Audio.AudioMain.PlaySound(Sound);
    }

    public void UIAudio(string Sound)
    {
        Audio.AudioMain.PlayUISound(Sound);
    }

    public void SearchingOpponents()
    {
        // A search needs at least one of inventory item 12; without it the UINoTickets window
        // opens instead.
        bool HasItems = false;

        if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems.ContainsKey(12))
        {
            if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.InventroryItems[12].ItemCount >= 1)
            {
                HasItems = true;
            }
        }

        if (HasItems)
        {
            SendRequestOpponnentsRequest();
            return;
        }

        Arena.ArenaMain.UINoTickets.ShowWin();        
    }

    public void SendRequestOpponnentsRequest()
    {
        // A new search is made only when no stored rivals remain. Otherwise one item 12 is spent
        // and the fight starts with the stored rivals, with no request.
        if(ArenaInfo.OpponentsForFight.Count == 0)
        {
            Arena.ArenaMain.UISearching.ShowWin();

            Arena.Classes.ArenaOpponentsRequest RequestObj = new Arena.Classes.ArenaOpponentsRequest();
            RequestObj.ServerHashCode = AppSettings.PlayerPrefsLoader.GetString("ServerHashCode");

            Server.Request.Instance.Json("getarenaopponent", JsonUtility.ToJson(RequestObj), SearchingOpponentsResponse);
        }        
        else
        {
            InventorySystem.InventoryMain.DropItem(12, 1);
            
            FaderMain.Instance.StartFaderIn(6);
        }             
    }

    public void SearchingOpponentsResponse(string s)
    {
        if (s != "error")
        {
            var response = JsonUtility.FromJson<Arena.Classes.ArenaOpponentsResponse>(s);
            if (response.status == 0)
            {
                // The item is spent only after a non-empty rival list arrives, and the list is
                // saved before the fade so it survives the scene change. An empty list, a non-zero
                // status or "error" all report through UISearching.ErrorOccured without spending
                // the item.
                if(response.Opponents.Count != 0)
                {
                    InventorySystem.InventoryMain.DropItem(12, 1);

                    ArenaInfo.OpponentsForFight = response.Opponents;

                    AppSettings.PlayerPrefsLoader.SetString("Arena_Info", JsonUtility.ToJson(ArenaInfo));
                    FaderMain.Instance.StartFaderIn(6);                        
                }
                else
                {
                    Arena.ArenaMain.UISearching.ErrorOccured();
                }
            }
            else
            {
                Arena.ArenaMain.UISearching.ErrorOccured();
            }
        }
        else
        {
            Arena.ArenaMain.UISearching.ErrorOccured();
        }
    }
}
