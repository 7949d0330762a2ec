/*
 * Queues analytics events and errors through static methods and sends them to AppMetrica at a
 * throttled pace from Update. Event and Error build EventClass entries and append them to the
 * static Queue, reusing entries from the SendedClasses pool where possible. SendingQueue takes at
 * most one entry per SendingTimer interval, and only after the AppMetrica activation callback has
 * set Activated. Sent entries go back into the pool for reuse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace AppMetricaStratum
{
    public class am_Stratum : MonoBehaviour
    {
        /// <summary>
        /// Static, so entries queued before this component exists, or before activation, wait here
        /// until sending starts.
        /// </summary>
        static List<EventClass> Queue = new List<EventClass>();
        private bool Activated;
        /// <summary>
        /// Pool of already-sent entries; Event and Error take the first one and clear it instead of
        /// allocating a new one.
        /// </summary>
        static List<EventClass> SendedClasses = new List<EventClass>();
        public float SendingTimer = 1f;
        private float _SendingTimer;

        public class EventClass
        {
            public string Label;
            public Types Type;
            public Dictionary<string, object> EventDic = new Dictionary<string, object>();
        }

        public enum Types
        {
            Event,
            Error
        }

        void Awake()
        {
            // Starting the countdown at the full interval means the first send waits one interval
            // after Awake.
            _SendingTimer = SendingTimer;
            AppMetrica.Instance.OnActivation += MetricaActivated;
        }

        /// <summary>
        /// Sends one event per dictionary pair; a non-string value is sent as its invariant text.
        /// </summary>
        public static void Event(string label, Dictionary<string, object> dic)
        {
            foreach (var pair in dic)
            {
                Event(label, pair.Key, Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
        }
        public static void Event(string label, string key = "event", string value = "event")
        {
            // An empty key or value falls back to "event". A null dictionary value reaches this
            // overload as an empty string through Convert.ToString, so it is sent as "event" too.
            if (key == string.Empty)
                key = "event";
            if (value == string.Empty)
                value = "event";

            EventClass TempClass;

            if (SendedClasses.Count == 0)
                TempClass = new EventClass();
            else
            {
                TempClass = SendedClasses[0];
                SendedClasses.RemoveAt(0);
                TempClass.Label = string.Empty;
                TempClass.EventDic.Clear();
            }
            TempClass.Label = label;
            TempClass.Type = Types.Event;
            // Each queued entry carries exactly one key/value pair.
            TempClass.EventDic.Add(key, value);
            Queue.Add(TempClass);
        }
        public static void Error(string condition, string error)
        {
            if (condition == string.Empty)
                condition = "Unknown custom error";
            if (error == string.Empty)
                error = "No Info";

            EventClass TempClass;
            if (SendedClasses.Count == 0)
                TempClass = new EventClass();
            else
            {
                TempClass = SendedClasses[0];
                SendedClasses.RemoveAt(0);
                TempClass.Label = string.Empty;
                TempClass.EventDic.Clear();
            }
            TempClass.Label = condition;
            TempClass.Type = Types.Error;
            // The error text is kept under the key "error", where SendingQueue reads it back.
            TempClass.EventDic.Add("error", error);
            Queue.Add(TempClass);
        }

        public void Update()
        {
            SendingQueue();
            _SendingTimer -= Time.deltaTime;
        }

        void SendingQueue()
        {
            if (AppMetrica.Instance == null)
                return;
            if (!Activated)
                return;
            if (_SendingTimer > 0)
                return;
            // The timer is reset before the empty-queue check, so at most one entry goes out per
            // interval; with the default 1 second, five queued events take about five seconds.
            _SendingTimer = SendingTimer;
            if (Queue.Count == 0)
                return;
            var currentEventClass = Queue[0];
            Queue.RemoveAt(0);
            string label = currentEventClass.Label;
            // An entry with an empty label is dropped without a report but is still returned to
            // the pool.
            if (label.Length > 0)
            {
                switch (currentEventClass.Type)
                {
                    case Types.Event:
                        {
                            AppMetrica.Instance.ReportEvent(label, currentEventClass.EventDic);
                            break;
                        }
                    case Types.Error:
                        {
                            AppMetrica.Instance.ReportError(label, (string)currentEventClass.EventDic["error"]);
                            break;
                        }
                }
            }
            SendedClasses.Add(currentEventClass);
        }

        public void MetricaActivated(YandexAppMetricaConfig config)
        {
            Activated = true;
        }


    }
}
