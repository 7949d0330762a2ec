// Stand-in for Assets.SimpleAndroidNotifications (Simple Android Notifications plugin): scheduled notifications are printed and kept in a list.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell,
        Event
    }

    public class NotificationParams
    {
        public int Id;

        public TimeSpan Delay;

        public string Title;

        public string Message;

        public string Ticker;

        public bool Sound;

        public bool Vibrate;

        public bool Light;

        public NotificationIcon SmallIcon;

        public Color SmallIconColor;

        public string LargeIcon;
    }

    public static class NotificationManager
    {
        /// <summary>
        /// What is scheduled now, in the order sent; CancelAll empties it. Tests read it.
        /// </summary>
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

        public static void SendCustom(NotificationParams notificationParams)
        {
            Scheduled.Add(notificationParams);
            Console.WriteLine("Notification: in " + Math.Round(notificationParams.Delay.TotalMinutes) + " min: " + notificationParams.Title + ": " + notificationParams.Message);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
            Console.WriteLine("Notification: all cancelled");
        }
    }
}
