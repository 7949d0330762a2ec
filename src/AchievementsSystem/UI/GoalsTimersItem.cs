/*
 * Drives one row of a timed goal list, showing progress for Achievement and, once its deadline
 * passes, a mark for the result. Update does its work once per second, counted down in timer, and
 * leaves a row with End "0" untouched. The text objects are looked up lazily and toggled only when
 * their state changes.
 */
using AchievementsSystem.Classes;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace AchievementsSystem.UI {
  public class GoalsTimersItem : MonoBehaviour {
    public AchievementsPrefs.AchivementClass Achievement;
    public Text TimerText;
    GameObject _TimerText;
    public Text Label;
    public Text Progress;
    GameObject _Progress;

    static Color NormalTimerColor = new Color32(200, 200, 200, 255);
    static Color GreenTimerColor = new Color32(0, 180, 15, 255);
    static Color RedTimerColor = new Color32(180, 0, 0, 255);

    float timer;

    void Update() {
      if (Achievement == null)
        return;
      if (Achievement.End == "0")
        return;
      if (timer > 0) {
        timer -= Time.deltaTime;
        return;
      }
      timer = 1f;
      // DistanceAll values are shown divided by 100, so 2500 of 10000 reads 25/100.
      if (Achievement.Type == AchievementsPrefs.AcivementType.DistanceAll)
        Progress.text = Mathf.RoundToInt(Achievement.Value / 100) + "/" + Mathf.RoundToInt(Achievement.TmpG / 100);
      else
        Progress.text = Achievement.Value.ToString() + "/" + Achievement.TmpG.ToString();
      // A met goal wins before any deadline check: it shows a green check and hides progress even
      // after End has passed.
      if (Achievement.Value >= Achievement.TmpG) {
        TimerText.text = "✔";
        TimerText.color = GreenTimerColor;
        if (_TimerText == null)
          _TimerText = TimerText.gameObject;
        _TimerText.SetActive(true);
        if (_Progress == null)
          _Progress = Progress.gameObject;
        _Progress.SetActive(false);
        return;
      }
      // End uses the same stored format and UTC clock as the ad cycles.
      DateTime EndTime = DateTime.ParseExact(Achievement.End, AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
      if (DateTime.Compare(EndTime, DateTime.UtcNow) < 0) {
        if (_TimerText == null)
          _TimerText = TimerText.gameObject;
        if (!_TimerText.activeSelf)
          _TimerText.SetActive(true);
        if (_Progress == null)
          _Progress = Progress.gameObject;
        if (_Progress.activeSelf)
          _Progress.SetActive(false);
        // A deadline passed with the goal unmet shows a red cross and clears Received and
        // NotReceived on Achievement.
        if (Achievement.Value < Achievement.TmpG) {
          TimerText.text = "✘";
          TimerText.color = RedTimerColor;
          Achievement.Received = false;
          Achievement.NotReceived = 0;
        } else {
          TimerText.text = "✔";
          TimerText.color = GreenTimerColor;
        }
        return;
      }
      // While the deadline is ahead, only the progress text is visible.
      if (_TimerText == null)
        _TimerText = TimerText.gameObject;
      if (_TimerText.activeSelf)
        _TimerText.SetActive(false);
      if (_Progress == null)
        _Progress = Progress.gameObject;
      if (!_Progress.activeSelf)
        _Progress.SetActive(true);
    }
  }
}
