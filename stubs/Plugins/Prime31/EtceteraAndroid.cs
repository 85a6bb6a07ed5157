// Stand-in for Prime31's Etcetera plug-in (Android local notifications): what is scheduled and cancelled is recorded for tests; nothing is shown.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title, subtitle, tickerText, smallIcon, largeIcon;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}

	public static class EtceteraAndroid
	{
		static int lastId;
		static EtceteraAndroid() { FrameLoop.OnReset += () => { lastId = 0; Scheduled.Clear(); Cancelled.Clear(); }; }

		/// <summary>Notifications scheduled and not cancelled, by the id scheduleNotification returned.</summary>
		public static readonly Dictionary<int, AndroidNotificationConfiguration> Scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
		/// <summary>Ids cancelled, in order (cancelAllNotifications adds each one it drops).</summary>
		public static readonly List<int> Cancelled = new List<int>();

		public static int scheduleNotification(AndroidNotificationConfiguration config) { Scheduled[++lastId] = config; return lastId; }
		public static void cancelNotification(int notificationId) { Scheduled.Remove(notificationId); Cancelled.Add(notificationId); }
		public static void cancelAllNotifications() { Cancelled.AddRange(Scheduled.Keys); Scheduled.Clear(); }
	}
}
