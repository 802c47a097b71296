/*
 * Sends pause and resume messages to the game's object. Pausing adds local notifications to
 * EtceteraAndroid.Scheduled, and resuming clears them.
 */
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class NotificationTests
{
	[Fact]
	public void PausingTheAppSchedulesTheLocalNotificationsAndComingBackCancelsThem()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameObject game = ServiceLocator.MainGame.gameObject;
			game.SendMessage("OnApplicationPause", true);
			// 86400 seconds is one day.
			Assert.Contains(EtceteraAndroid.Scheduled.Values, n => n.secondsFromNow == 86400 && n.subtitle == "Your town misses you");
			Assert.Contains(EtceteraAndroid.Scheduled.Values, n => n.subtitle == "Spring Festival ends soon");
			game.SendMessage("OnApplicationPause", false);
			Assert.Empty(EtceteraAndroid.Scheduled);
		}
	}
}
