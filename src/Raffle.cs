using UnityEngine;

/// <summary>
/// Raffle tickets the player earns for feats (a first win, feedback...): each feat's tickets add
/// to the total kept on the device and are reported to analytics. Found as ServiceLocator.Raffle.
/// </summary>
public class Raffle
{
	public const string TICKETS = "raffle_tickets";

	public void RecordRaffleTicket(string raffleId, int ticketValue)
	{
		PlayerPrefs.SetInt(TICKETS, PlayerPrefs.GetInt(TICKETS, 0) + ticketValue);
		PlayerPrefs.Save();
		ServiceLocator.Stats.Count("raffle", "ticket", raffleId, ticketValue.ToString());
	}
}
