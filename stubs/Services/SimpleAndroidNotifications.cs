// Stand-in for Assets.SimpleAndroidNotifications (local Android notifications): plain, nothing is
// shown. NotificationManager keeps the list of scheduled notifications and logs each change.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public class NotificationParams
	{
		public int Id;
		public TimeSpan Delay;
		public string Title;
		public string Message;
		public string LargeIcon;
		public bool Vibrate;

		internal NotificationParams Copy()
		{
			return (NotificationParams)MemberwiseClone();
		}
	}

	public static class NotificationManager
	{
		public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

		// Keeps a copy (callers reuse one params object); a notification replaces the one of the same Id.
		public static int SendCustom(NotificationParams notificationParams)
		{
			NotificationParams copy = notificationParams.Copy();
			Scheduled.RemoveAll(n => n.Id == copy.Id);
			Scheduled.Add(copy);
			Debug.Log("NotificationManager.SendCustom " + copy.Id + " in " + copy.Delay + ": " + copy.Title + " / " + copy.Message + " (icon " + copy.LargeIcon + ", vibrate " + copy.Vibrate + ")");
			return copy.Id;
		}

		public static void CancelAll()
		{
			Scheduled.Clear();
			Debug.Log("NotificationManager.CancelAll");
		}
	}
}
