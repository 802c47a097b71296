using UnityEngine;
using Xunit;

[Collection("Engine")]
public class InboxTests
{
	[Fact]
	public void AClaimedMessageGrantsItsResourceAndTheServerKeepsIt()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			double gems = GameState.Player.GetResourceValue("e_resource_premium");
			InboxPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<InboxPopup>("InboxPopup", true, true);
			popup.Setup();
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetChildList().Count == 1);
			InboxUIItem row = popup.ScrollPanel.GetChildList()[0].GetComponent<InboxUIItem>();
			Assert.Equal("Gems", row.TitleLabel.text);
			row.transform.Find("OneButtonLayoutGO/ClaimButton").gameObject.SendMessage("OnClick");
			Assert.Equal(gems + 10, GameState.Player.GetResourceValue("e_resource_premium"));
			GameServerFixture.StepUntil(() => popup.EmptyLabel.gameObject.activeSelf);
			Assert.Equal(0, ServiceLocator.Inbox.ItemCount);
			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);

			f.StartAs("u1", "t-aldric");
			Assert.Equal(gems + 10, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Equal(0, ServiceLocator.Inbox.ItemCount);
		}
	}
}
