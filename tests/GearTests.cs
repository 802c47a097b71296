using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GearTests
{
	[Fact]
	public void GearPanelShowsTheStatsAndEquipsTheHeroSlot()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GearStatsPanel panel = ServiceLocator.UIManager.OpenPopupImmediate<GearStatsPanel>("GearStatsPanel", true);
			panel.Init("e_item_sword_01", "h1", 1, null);
			Assert.Equal("Iron Sword", panel.NameLabel.text);
			Assert.Equal("In stock: 1", panel.StockLabel.text);
			Assert.Equal(new[] { "Strength: +3", "Attack: +5", "HP: +20", "" }, new[] { panel.StatLabel1.text, panel.StatLabel2.text, panel.StatLabel3.text, panel.StatLabel4.text });
			Assert.Equal("Equip", panel.EquipLabel.text);
			panel.EquipButton.SendMessage("OnClick");
			Assert.Equal("e_item_sword_01", GameState.Player.Heroes["h1"].Stats.CurrentEquipment[1]);
			Assert.Equal(0, GameState.Player.GetResourceValue("e_item_sword_01"));

			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal(new[] { "", "e_item_sword_01", "" }, GameState.Player.Heroes["h1"].Stats.CurrentEquipment.ToArray());
			Assert.Equal(0, GameState.Player.GetResourceValue("e_item_sword_01"));
		}
	}
}
