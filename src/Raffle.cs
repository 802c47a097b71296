using System.Collections.Generic;

/// <summary>
/// Raffle entries the player earned this session: tickets by raffle, also counted in the stats.
/// </summary>
public class Raffle
{
	public readonly Dictionary<string, int> Tickets = new Dictionary<string, int>();

	public void RecordRaffleTicket(string raffleId, int ticketValue)
	{
		int count;
		this.Tickets.TryGetValue(raffleId, out count);
		this.Tickets[raffleId] = count + ticketValue;
		ServiceLocator.Stats.Count("raffle", raffleId);
	}
}
