using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HeroTests
{
	[Fact]
	public void RecruitedHeroIsNamedAndTheServerKeepsTheName()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			EntityPersistentData hero = GameState.Player.Heroes["h9"];
			RecruitSuccessPopup success = ServiceLocator.UIManager.OpenPopupImmediate<RecruitSuccessPopup>("RecruitSuccessPopup", true);
			success.Setup(null, hero);
			success.OnNameClick();
			NameHeroPopup naming = ServiceLocator.UIManager.GetPopup<NameHeroPopup>();
			Assert.False(string.IsNullOrEmpty(naming.NameField.value));
			naming.NameField.value = string.Empty;
			naming.OnOkClick();
			Assert.False(naming.IsClosed);
			naming.NameField.value = "Tamsin Reed";
			naming.OnOkClick();
			Assert.Equal("Tamsin Reed", success.NameLabel.text);

			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal("Tamsin Reed", GameState.Player.Heroes["h9"].Stats.CustomName);
		}
	}
}
