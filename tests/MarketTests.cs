using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MarketTests
{
	[Fact]
	public void EachPurchaseRaisesThePriceByItsIncrement()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			MarketComponent rune = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_market_rune_fire").GetComponent<MarketComponent>();
			Assert.Equal(300, rune.GetMarketPurchaseValue());
			Assert.True(rune.CanPurchase);
			Assert.True(rune.DoCosts());
			Assert.Equal(700, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal(500, rune.GetMarketPurchaseValue());
			Assert.True(rune.DoCosts());
			Assert.Equal(200, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.False(rune.CanPurchase);
			Assert.False(rune.DoCosts());
			Assert.Equal(200, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}
}
