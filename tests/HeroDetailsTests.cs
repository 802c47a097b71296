/*
 * Opens Aldric's roster, opens the bard's details and renames it, then crafts and equips a helm.
 * After a forced sync it checks that the player's state holds the new name, the spent materials
 * and the equipped item. Each step taps a named child and reads the popup it opened from the UI
 * manager.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HeroDetailsTests
{
	[Fact]
	public void RosterOpensAHeroRenamesItAndEquipsACraftedItem()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameServerFixture.Tap(Object.FindObjectOfType<TownHUD>(), "HeroesButton");
			YourHeroesPopup roster = ServiceLocator.UIManager.GetPopup<YourHeroesPopup>();
			// Assert.Single checks that there is exactly one hero panel and returns it.
			HeroPanel panel = Assert.Single(roster.ScrollPanel.GetComponentsInChildren<HeroPanel>());
			Assert.Equal(("Bard", "Level 6 Bard", "Lv 6"), (panel.NameLabel.text, panel.LevelLabel.text, panel.GetComponentInChildren<HeroChiclet>().BannerLabel.text));
			GameServerFixture.Tap(roster, "ScrollPanel/e_hero_bard");
			HeroDetailsPopup details = ServiceLocator.UIManager.GetPopup<HeroDetailsPopup>();
			GameServerFixture.Tap(details, "NameButton");
			NameHeroPopup naming = ServiceLocator.UIManager.GetPopup<NameHeroPopup>();
			naming.NameField.value = "Oswin";
			GameServerFixture.Tap(naming, "OkButton");
			Assert.Equal("Oswin", details.NameLabel.text);

			// The helm's slot: no helm in stock, so its recipe; crafting spends 40 materials.
			GameServerFixture.Tap(details, "GearSlots0");
			GearStatsPanel gear = ServiceLocator.UIManager.GetPopup<GearStatsPanel>();
			Assert.Equal("Recipe", gear.EquipLabel.text);
			GameServerFixture.Tap(gear, "EquipButton");
			GearRecipePanel recipe = ServiceLocator.UIManager.GetPopup<GearRecipePanel>();
			Assert.Equal("Needs 40 Archon", recipe.RecipeLabel.text);
			GameServerFixture.Tap(recipe, "CraftButton");
			// The HUD shows 600 materials after the 40-material recipe is crafted.
			Assert.Equal("600", ServiceLocator.UIManager.TownHUD.MaterialLabel.text);
			// With the helm now in stock, the same button equips it, and slot 0's label says so.
			GameServerFixture.Tap(gear, "EquipButton");
			Assert.Equal("Iron Helm (Equipped)", details.GearSlots[0].GetComponent<UILabel>().text);

			bool synced = false;
			// The values are read again only once the forced sync transaction reports success.
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal(600, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
			Assert.Equal("e_item_helm_01", GameState.Player.Heroes["h1"].Stats.CurrentEquipment[0]);
			Assert.Equal("Oswin", GameState.Player.Heroes["h1"].Stats.CustomName);
		}
	}
}
