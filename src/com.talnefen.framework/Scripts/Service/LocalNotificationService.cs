/*
 * Schedules local device notifications through NotificationManager and records each one's returned
 * ID and fire time in a list keyed by notification type name, either App or Timer. Every change to
 * those lists is followed by Save, and the lists round-trip through Serialize and Deserialize as
 * ISavable. On load, entries whose fire time has passed are cancelled and dropped.
 * ScheduleAppRetention replaces the App set with one reminder per retention delay, while the
 * message, alarm and plain helpers all add Timer notifications that differ only in colour and
 * icon.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

namespace FrameworkOverlay
{
    public sealed class LocalNotificationService : Service, ISavable
    {
        /// <summary>
        /// Delays from now, one reminder each; with these defaults ScheduleAppRetention queues
        /// three notifications at 1, 3 and 5 days. The list is public, so callers can change it
        /// before scheduling.
        /// </summary>
        public List<TimeSpan> m_retentionDates = new List<TimeSpan>
        {
            TimeSpan.FromDays(1),
            TimeSpan.FromDays(3),
            TimeSpan.FromDays(5),
        };

        private LocalisationService m_localisationService;

        /// <summary>
        /// The tint given by ScheduleAlarm; the next colour is used by ScheduleMessage, and the
        /// default colour by ScheduleNotification and the retention reminders.
        /// </summary>
        private readonly Color k_colourAlarm = new Color(1.0f, 0.3f, 0.150f);
        private readonly Color k_colourMessage = new Color(0.0f, 0.6f, 1.0f);
        private readonly Color k_colourDefault = Color.black;

        /// <summary>
        /// Keys are the enum names produced by ToString, which lets Deserialize and Cancel turn a
        /// saved key back into a NotificationType.
        /// </summary>
        private Dictionary<string, List<NotificationData>> m_notifications =
            new Dictionary<string, List<NotificationData>>
            {
                { NotificationType.App.ToString(), new List<NotificationData>() },
                { NotificationType.Timer.ToString(), new List<NotificationData>() },
            };

        /// <summary>
        /// One scheduled notification, saved as a JSON object with ID and Date entries.
        /// </summary>
        private class NotificationData : ISerializable
        {
            private const string k_keyID = "ID";
            private const string k_keyDate = "Date";

            public int m_id;
            public DateTime m_fireDate = DateTime.MinValue;

            public object Serialize()
            {
                JsonDictionary data = new JsonDictionary()
                {
                    { k_keyID, m_id },
                    { k_keyDate, m_fireDate },
                };

                return data;
            }

            public void Deserialize(object data)
            {
                Dictionary<string, object> notificationData = JsonWrapper.AsDictionary(data);

                // Missing entries fall back to ID 0 and DateTime.MinValue; a MinValue date is
                // always in the past, so the service's Deserialize cancels and drops such an
                // entry.
                m_id = JsonWrapper.AsInt(
                    JsonWrapper.GetValueOrDefault(notificationData, k_keyID, 0));
                m_fireDate = JsonWrapper.AsDateTime(
                    JsonWrapper.GetValueOrDefault(notificationData, k_keyDate, DateTime.MinValue));
            }
        }

        public override void OnCompleteInitialisation()
        {
            m_localisationService = GlobalDirector.Service<LocalisationService>();

            this.RegisterCaching();
        }

        public void SetActivityName(string activityName)
        {
            NotificationManager.MainActivityClassName = activityName;
        }

        public object Serialize()
        {
            JsonDictionary jsonData = new JsonDictionary();

            // Writes one entry per type, each a JSON list of NotificationData.
            foreach (KeyValuePair<string, List<NotificationData>> pair in m_notifications)
            {
                jsonData.Add(pair.Key, JsonWrapper.SerializeListOfSerializables(pair.Value));
            }

            return jsonData;
        }

        public void Deserialize(object data)
        {
            Dictionary<string, object> jsonNotificationData = JsonWrapper.AsDictionary(data);

            foreach (KeyValuePair<string, object> pair in jsonNotificationData)
            {
                // Each saved key replaces the list held in memory, while a type absent from the
                // saved data keeps its current list.
                m_notifications.AddOrUpdate(
                        pair.Key,
                        JsonWrapper.AsListOfSerializables<NotificationData>(pair.Value));
            }

            //Update to remove expired timers
            foreach (KeyValuePair<string, List<NotificationData>> pair in m_notifications)
            {
                // Works on a copy so that removing entries from the real list does not break this
                // enumeration.
                List<NotificationData> notifications = new List<NotificationData>(pair.Value);

                //Remove unnecessary data 
                foreach (NotificationData notificationData in notifications)
                {
                    // Compared against the same local clock CreateNotification used; for example,
                    // an entry saved for 10:00 and loaded at 10:05 is cancelled and removed, while
                    // one for 10:10 stays.
                    if (notificationData.m_fireDate <= DateTime.Now)
                    {
                        Cancel(JsonWrapper.AsEnum<NotificationType>(pair.Key), notificationData.m_id);
                        m_notifications[pair.Key].Remove(notificationData);
                    }
                }
            }

            //Save to clean up data
            this.Save();
        }

        public void ScheduleAppRetention()
        {
            // Cancels and clears the earlier App notifications, so repeated calls do not stack
            // duplicate reminders.
            Cancel(NotificationType.App);

            string retentionTitle = m_localisationService.GetFrameworkText("RetentionTitle");
            string retentionBody = m_localisationService.GetFrameworkText("RetentionBody");
            // Framework text is the fallback, and a Game table entry overrides the title and the
            // body independently.
            if (m_localisationService.HasText("Game", "RetentionTitle"))
            {
                retentionTitle = m_localisationService.GetGameText("RetentionTitle");
            }

            if (m_localisationService.HasText("Game", "RetentionBody"))
            {
                retentionBody = m_localisationService.GetGameText("RetentionBody");
            }

            foreach (TimeSpan delay in m_retentionDates)
            {
                // Each call saves immediately, so the list is written once per delay before the
                // final Save.
                ScheduleAppNotification(delay, retentionTitle, retentionBody, k_colourDefault,
                    NotificationIcon.Message);
            }

            //Save to clean up data
            this.Save();
        }

        /// <summary>
        /// This method and the two below all schedule Timer notifications and differ only in the
        /// colour and icon they pass.
        /// </summary>
        public void ScheduleNotification(TimeSpan delay, string title, string message)
        {
            ScheduleTimerNotification(delay, title, message, k_colourDefault, NotificationIcon.Event);
        }

        public void ScheduleMessage(TimeSpan delay, string title, string message)
        {
            ScheduleTimerNotification(delay, title, message, k_colourMessage, NotificationIcon.Message);
        }

        public void ScheduleAlarm(TimeSpan delay, string title, string message)
        {
            ScheduleTimerNotification(delay, title, message, k_colourAlarm, NotificationIcon.Bell);
        }

        public void ScheduleAppNotification(TimeSpan delay, string title,
            string message, Color colour, NotificationIcon icon = NotificationIcon.Message)
        {
            ScheduleNotification(NotificationType.App, delay, title, message, colour, icon);
        }

        public void ScheduleTimerNotification(TimeSpan delay, string title,
            string message, Color colour = default(Color), NotificationIcon icon = NotificationIcon.Message)
        {
            ScheduleNotification(NotificationType.Timer, delay, title, message, colour, icon);
        }

        public void ScheduleNotification(NotificationType type, TimeSpan delay,
            string title, string message, Color colour = default(Color),
            NotificationIcon icon = NotificationIcon.Message)
        {
            CreateNotification(type, delay, title, message, colour, icon);
        }

        /// <summary>
        /// Only the stored IDs of that type are cancelled at the platform, and the other type's
        /// list is untouched.
        /// </summary>
        public void Cancel(NotificationType type)
        {
            string typeString = type.ToString();
            if (m_notifications.ContainsKey(typeString))
            {
                foreach (NotificationData notificationData in m_notifications[typeString])
                {
                    Cancel(type, notificationData.m_id);
                }

                m_notifications[typeString].Clear();
                this.Save();
            }
        }

        /// <summary>
        /// Cancels everything at the platform and removes both keys; SaveNotification re-creates a
        /// key when that type is next scheduled.
        /// </summary>
        public void CancelAll()
        {
            NotificationManager.CancelAll();
            m_notifications.Clear();
            this.Save();
        }

        private void CreateNotification(NotificationType type, TimeSpan delay,
            string title, string message, Color colour, NotificationIcon icon)
        {
            // The fire date is computed from local time, because Deserialize later compares it
            // with DateTime.Now.
            DateTime fireDate = DateTime.Now + delay;
            string typeString = type.ToString();

            // The ID returned here is the only handle kept for later cancellation.
            int id = NotificationManager.SendWithAppIcon(delay, title, message, colour, icon);

            SaveNotification(typeString, id, fireDate);
        }

        /// <summary>
        /// Cancels at the platform only; callers remove the entry from m_notifications themselves.
        /// </summary>
        private void Cancel(NotificationType type, int notificationID)
        {
            NotificationManager.Cancel(notificationID);
        }

        private void SaveNotification(string typeString, int notificationID, DateTime fireDate)
        {
            // The key can be missing after CancelAll has emptied the dictionary.
            if (!m_notifications.ContainsKey(typeString))
            {
                m_notifications.Add(typeString, new List<NotificationData>());
            }

            m_notifications[typeString].Add(new NotificationData { m_id = notificationID, m_fireDate = fireDate });
            this.Save();
        }
    }
}
