// Stand-in for the Prime31 Etcetera (Android local notifications) and Play Game Services plugins:
// notifications are kept in memory; the platform screens do nothing (no platform here).
using System.Collections.Generic;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;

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
		public static readonly Dictionary<int, AndroidNotificationConfiguration> Scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
		private static int nextId = 1;

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			int id = nextId++;
			Scheduled[id] = config;
			UnityEngine.Debug.Log("Notification " + id + " in " + config.secondsFromNow + "s: " + config.subtitle);
			return id;
		}

		public static void cancelNotification(int id)
		{
			Scheduled.Remove(id);
		}
	}
}

public static class PlayGameServices
{
	public static void showLeaderboard(string leaderboardId) { }
	public static void showAchievements() { }
}
