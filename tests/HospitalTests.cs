/*
 * Starts Corwin's session at a set server time while his hero h23 is injured. It pays gems in the
 * hospital to heal the hero at once. The healed state and the gem balance are checked right away
 * and again after a forced sync.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HospitalTests
{
	[Fact]
	public void InjuredHeroIsHealedNowForGemsAndTheServerKeepsIt()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			// Five minutes after Corwin's rogue took her bed for a minor (ten-minute) injury.
			f.Server.ClockOffsetMs = 1300 * 1000L - System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			f.StartAs("u3", "t-corwin");
			Assert.True(GameState.Player.IsHeroInjured("h23"));
			Transform town = ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureContainer.transform;
			GameServerFixture.Tap(town, "f21");
			GameServerFixture.Tap(town, "f21/Menu/Hospital");
			HospitalPopup hospital = ServiceLocator.UIManager.GetPopup<HospitalPopup>();
			HospitalHealSlotItem patient = hospital.ScrollPanel.transform.Find("Patient_h23").GetComponent<HospitalHealSlotItem>();
			Assert.Equal("Heal now: 5 gems", patient.RushLabel.text);
			GameServerFixture.Tap(hospital, "ScrollPanel/Patient_h23/RushButton");
			Assert.False(GameState.Player.IsHeroInjured("h23"));
			// After paying the quoted 5 gems, the balance is 0.
			Assert.Equal(0, GameState.Player.GetResourceValue("e_resource_premium"));

			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.False(GameState.Player.IsHeroInjured("h23"));
			Assert.Equal(0, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}
}
