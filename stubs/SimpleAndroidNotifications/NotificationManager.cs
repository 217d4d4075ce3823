// Stand-in for the Simple Android Notifications plugin (device notifications not available here): it records and logs them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		public sealed class ScheduledNotification
		{
			public int Id;
			public TimeSpan Delay;
			public string Title;
			public string Message;
			public Color SmallIconColor;
			public NotificationIcon SmallIcon;
		}

		public static string MainActivityClassName = "com.unity3d.player.UnityPlayerActivity";

		// The notifications scheduled and not cancelled, in order.
		public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

		private static readonly System.Random s_random = new System.Random();

		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
		{
			int id;
			do
			{
				id = s_random.Next(1, int.MaxValue);
			}
			while (Scheduled.Exists(n => n.Id == id));

			Scheduled.Add(new ScheduledNotification
			{
				Id = id,
				Delay = delay,
				Title = title,
				Message = message,
				SmallIconColor = smallIconColor,
				SmallIcon = smallIcon
			});
			Debug.Log($"Notification {id} scheduled in {delay}: {title} - {message}");
			return id;
		}

		public static void Cancel(int id)
		{
			Scheduled.RemoveAll(n => n.Id == id);
			Debug.Log($"Notification {id} cancelled");
		}

		public static void CancelAll()
		{
			Scheduled.Clear();
			Debug.Log("All notifications cancelled");
		}
	}
}
