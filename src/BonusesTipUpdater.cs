/*
 * Shows a tip popup only when FailCounter has reached two and more than three hours have passed
 * since the saved last-show time. Start makes the decision. Update then grows the panel while Show
 * is set, and once Close clears Show it shrinks the panel and destroys it.
 */
using System;
using System.Globalization;
using UnityEngine;
using AppSettings;

public class BonusesTipUpdater : MonoBehaviour
{
    public Transform Trans;

    public CanvasGroup Canvas;

    /// <summary>
    /// Static, so the count is shared by every instance and lives as long as the app. Start needs
    /// two or more and resets it to zero when the tip is shown.
    /// </summary>
    public static int FailCounter = 0;

    private bool Show = false;

    private static TipInfo Info = new TipInfo();

    [Serializable]
    public class TipInfo
    {
        public string LastShow = "0";
    }

    void Start()
    {
        if (PlayerPrefsLoader.HasKey("BonusesTip"))
        {
            Info = JsonUtility.FromJson<TipInfo>(PlayerPrefsLoader.GetString("BonusesTip"));
        }
        else
        {
            // With no saved record, the last show is placed three hours back, as though the tip
            // had last appeared then.
            Info.LastShow = DateTime.UtcNow.AddHours(-3).ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
        }

        // Below two failures the object is destroyed at once. If three hours have not passed, Show
        // stays false and Update shrinks and destroys it.
        if (FailCounter >= 2)
        {
            DateTime LastShowTime = DateTime.ParseExact(Info.LastShow, SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
            DateTime CurTime = DateTime.UtcNow;
            if ((CurTime - LastShowTime).TotalHours > 3)
            {
                Show = true;
                FailCounter = 0;
                Info.LastShow = CurTime.ToString(AppSettings.SettingsGlobal.Instance.DefaultDateTimeStringFormat, CultureInfo.InvariantCulture);
                PlayerPrefsLoader.SetString("BonusesTip", JsonUtility.ToJson(Info));
            }
        }
        else Destroy(gameObject);
    }

    void Update()
    {
        if (Show)
        {
            if (Canvas.alpha == 0.0f) Canvas.alpha = 1.0f;
            if (!Canvas.interactable) Canvas.interactable = true;
            if (!Canvas.blocksRaycasts) Canvas.blocksRaycasts = true;

            if (Trans.localScale != Vector3.one)
                Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.one, Time.deltaTime * 10.0f);
        }
        if (!Show)
        {
            if (Trans.localScale != Vector3.zero)
                Trans.localScale = Vector3.MoveTowards(Trans.localScale, Vector3.zero, Time.deltaTime * 10.0f);
            else Destroy(gameObject);
        }
    }

    public void Close()
    {
        Show = false;
    }
}
