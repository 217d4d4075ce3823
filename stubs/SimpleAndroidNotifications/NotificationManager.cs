// Stand-in for the Simple Android Notifications plugin (device notifications not available here): it records and logs them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		public static string MainActivityClassName = "com.unity3d.player.UnityPlayerActivity";

		// The ids of the notifications scheduled and not cancelled, in order.
		public static readonly List<int> Scheduled = new List<int>();

		private static readonly System.Random s_random = new System.Random();

		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
		{
			int id;
			do
			{
				id = s_random.Next(1, int.MaxValue);
			}
			while (Scheduled.Contains(id));

			Scheduled.Add(id);
			Debug.Log($"Notification {id} scheduled in {delay}: {title} - {message}");
			return id;
		}

		public static void Cancel(int id)
		{
			Scheduled.Remove(id);
			Debug.Log($"Notification {id} cancelled");
		}

		public static void CancelAll()
		{
			Scheduled.Clear();
			Debug.Log("All notifications cancelled");
		}
	}
}
