/*
 * Claims both inbox messages from the town HUD, which between them grant a knight hero and 10
 * gems. The grants are checked locally, then after a forced sync and a new login.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class InboxTests
{
	[Fact]
	public void MessagesClaimedFromTheHudsInboxAreGrantedAndTheServerKeepsThem()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
			TownHUD hud = Object.FindObjectOfType<TownHUD>();
			// The balance before any claim is the base for the +10 check.
			double gems = GameState.Player.GetResourceValue("e_resource_premium");
			hud.transform.Find("InboxButton").gameObject.SendMessage("OnClick");
			InboxPopup popup = Object.FindObjectOfType<InboxPopup>();
			Transform hero = popup.ScrollPanel.transform.Find("001");
			Assert.Equal("Knight", hero.GetComponent<InboxUIItem>().TitleLabel.text);
			hero.Find("OneButtonLayoutGO/ClaimButton").gameObject.SendMessage("OnClick");
			// The claim waits on the server; the list drops to one row once the first message is
			// gone.
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetChildList().Count == 1);
			popup.ScrollPanel.transform.Find("002/OneButtonLayoutGO/ClaimButton").gameObject.SendMessage("OnClick");
			GameServerFixture.StepUntil(() => popup.EmptyLabel.gameObject.activeInHierarchy);
			Assert.Equal("Your mailbox is empty", popup.EmptyLabel.text);
			Assert.Equal(gems + 10, GameState.Player.GetResourceValue("e_resource_premium"));
			// Two heroes: Aldric's bard plus the claimed knight.
			Assert.Equal(2, GameState.Player.Heroes.Count);
			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);

			// The second StartAs loads everything again, so the gems, the knight h20 and the empty
			// inbox must have been stored.
			f.StartAs("u1", "t-aldric");
			Assert.Equal(gems + 10, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Equal("e_hero_knight", GameState.Player.Heroes["h20"].EntityTemplateId);
			Assert.Equal(0, ServiceLocator.Inbox.ItemCount);
		}
	}
}
