/*
 * Holds another player's profile, PvP, guild and event score data, filled from a server
 * dictionary. Each field is set only when its key is present, so a missing key keeps the previous
 * value and repeated loads act as partial updates.
 */
using System;
using System.Collections.Generic;

public class PlayerSocial
{
	public string PlayerId;

	public double LastLoginDate;
	public double LastLogoutDate;

	public double PVPScore;
	public double PVPAttackWins;
	public double PVPDefenseWins;

	public string ScreenName;
	public double Trophies;
	public double Power;
	public int Level;

	public bool Fabricated;

	public Dictionary<string, int> EventScores;

	public string GuildId;
	public string GuildName;
	public string GuildHerald;
	public string GuildHeraldBackgroundColor;
	public string GuildHeraldForegroundColor;

	public PlayerSocial()
	{
	}

	/// <summary>
	/// The numeric and bool fields go through Convert, which throws if the value cannot be
	/// converted. ScreenName and PlayerId call ToString, so a present key holding null throws.
	/// </summary>
	public void loadFromServerData(Dictionary<string,object> data)
	{
		if (data.ContainsKey("LastLoginDate"))
			LastLoginDate = Convert.ToDouble(data["LastLoginDate"]);
		if (data.ContainsKey("LastLogoutDate"))
			LastLogoutDate = Convert.ToDouble(data["LastLogoutDate"]);
		if (data.ContainsKey("PVPAttackWins"))
			PVPAttackWins = Convert.ToDouble(data["PVPAttackWins"]);
		if (data.ContainsKey("PVPDefenseWins"))
			PVPDefenseWins = Convert.ToDouble(data["PVPDefenseWins"]);
		if (data.ContainsKey("PVPScore"))
			PVPScore = Convert.ToDouble(data["PVPScore"]);
		if (data.ContainsKey("Trophies"))
			Trophies = Convert.ToDouble(data["Trophies"]);
		if (data.ContainsKey("Power"))
			Power = Convert.ToDouble(data["Power"]);
		if (data.ContainsKey("Fabricated"))
			Fabricated = Convert.ToBoolean(data["Fabricated"]);
		if (data.ContainsKey("Level"))
			Level = Convert.ToInt32(data["Level"]);
		if (data.ContainsKey("ScreenName"))
			ScreenName = data["ScreenName"].ToString();
		if (data.ContainsKey("PlayerId"))
			PlayerId = data["PlayerId"].ToString();

		// Guild fields use as string, so a present key holding a non-string value sets the field
		// to null rather than throwing.
		if (data.ContainsKey("GuildId")) {
			GuildId = data["GuildId"] as string;
		}
		if (data.ContainsKey("GuildName")) {
			GuildName = data["GuildName"] as string;
		}
		// The herald fields read keys whose names differ from the field names, so these key
		// strings must stay exactly as written to match the data.
		if (data.ContainsKey("HeraldShapeChoice")) {
			GuildHerald = data["HeraldShapeChoice"] as string;
		}
		if (data.ContainsKey("HeraldColorChoice")) {
			GuildHeraldBackgroundColor = data["HeraldColorChoice"] as string;
		}
		if (data.ContainsKey("HeraldForegoundColorChoice")) {
			GuildHeraldForegroundColor = data["HeraldForegoundColorChoice"] as string;
		}

		// A present, non-null EventScores replaces the whole dictionary rather than merging with
		// it. Each score is converted to int.
		if (data.ContainsKey("EventScores") && data["EventScores"] != null) {
			EventScores = new Dictionary<string, int>();
			var scores = data["EventScores"] as Dictionary<string, object>;
			foreach (var score in scores) {
				EventScores[score.Key] = Convert.ToInt32(score.Value);
			}
		}
	}

}
