/*
 * Fills one leaderboard row from a player's social record, given a zero-based rank and an event
 * template id. Rank drives the shown number, the medal banner and the rank label colour; the local
 * player's row is highlighted, and the guild line shows only when the player has a guild. The
 * score is read from the player's per-event scores under the event key, and the icon of the
 * event's resource is loaded asynchronously into the row.
 */
using UnityEngine;

public class EventLeaderboardEntry : MonoBehaviour
{
	public GameObject GoldBanner;
	public GameObject SilverBanner;
	public GameObject BronzeBanner;
	public GameObject YouBanner;
	public UILabel PlayerName;
	public UILabel PlayerRank;
	public UILabel ResourceLabel;
	public GameObject IconContainer;
	public GameObject GuildBannerRoot;
	public UILabel PlayerGuildName;

	protected bool IsSelf;
	protected string PlayerId;
	protected int Rank;

	/// <summary>
	/// The rank is zero-based and shown one-based: rank 0 shows "1" with the gold banner and a
	/// black label, and rank 5 shows "6" with no medal and a white label.
	/// </summary>
	public void Setup(int rank, string eventEntityTemplateId, PlayerSocial data)
	{
		PlayerName.text = data.ScreenName;
		PlayerRank.text = (rank + 1).ToString("N0");
		Rank = rank + 1;

		// This branch only turns the "you" banner on and never turns it off, so the row depends on
		// the banner starting hidden.
		if (data.PlayerId == GameState.Authentication.PlatformUserId) {
			YouBanner.SetActive(true);
			PlayerName.color = Color.yellow;
			IsSelf = true;
		} else {
			IsSelf = false;
		}

		PlayerId = data.PlayerId;

		GoldBanner.SetActive(false);
		SilverBanner.SetActive(false);
		BronzeBanner.SetActive(false);

		if (rank == 0) {
			GoldBanner.SetActive(true);
		}

		if (rank == 1) {
			SilverBanner.SetActive(true);
		}

		if (rank == 2) {
			BronzeBanner.SetActive(true);
		}

		if (rank > 2) {
			PlayerRank.color = Color.white;
		} else {
			PlayerRank.color = Color.black;
		}

		if (!string.IsNullOrEmpty(data.GuildId)) {
			// If the row is in the local player's own guild, the sigil is drawn from the local
			// guild object; otherwise it is drawn from the social record. The name shown comes
			// from the social record in both cases.
			if (GameState.Player.Guild != null && GameState.Player.Guild.GuildId == data.GuildId) {
				GuildSigil.Render(GuildBannerRoot, GameState.Player.Guild);
				PlayerGuildName.gameObject.SetActive(true);
				PlayerGuildName.text = data.GuildName;
			} else {
				GuildSigil.Render(GuildBannerRoot, data);
				PlayerGuildName.gameObject.SetActive(true);
				PlayerGuildName.text = data.GuildName;
			}
		} else {
			PlayerGuildName.gameObject.SetActive(false);
		}

		GameObject eventEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(eventEntityTemplateId);

		// A missing score table or a missing event key shows "0". N0 adds group separators, so
		// 12345 shows as "12,345" under a culture that uses commas.
		if (data.EventScores == null ||
		    !data.EventScores.ContainsKey(ServiceLocator.EventManager.GetEventKey(eventEntityTemplateId))) {
			ResourceLabel.text = "0";
		} else {
			string key = ServiceLocator.EventManager.GetEventKey(eventEntityTemplateId);
			ResourceLabel.text = data.EventScores[key].ToString("N0");
		}

		EventComponent e = eventEntityTemplate.GetComponent<EventComponent>();
		// The event's EventComponent names a resource template, and that template's icon is what
		// appears beside the score.
		GameObject res = ServiceLocator.EntityTemplates.getEntityTemplateByName(e.Resource);

		ServiceLocator.ResourceCache.Create(res.GetComponent<AssetComponent>().Icon, IconContainer,
		                                    (go) => {
			IconContainer.AddChild(go);
			go.transform.localPosition = Vector3.zero;
			go.GetComponent<UIWidget>().depth = 3;
		}
		);
	}

	public void OnClick()
	{

	}
}
