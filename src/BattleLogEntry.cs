using UnityEngine;

/**
 * An entry in the battle log popup
 */
public class BattleLogEntry : MonoBehaviour {

	public UILabel VictoryLabel;
	public UILabel TimeLabel;
	public UILabel NameLabel;
	public UILabel DateLabel;
	public UILabel CoinLabel;
	public UILabel MaterialLabel;
	public UILabel PowerLabel;
	public UILabel TrophyLabel;
	public GameObject WasDefendedIcon;
	public GameObject NoDefenseIcon;
	public GameObject RevengeButton;
	
	/**
 	 * the stored replay data
 	 */
	protected PvpBattleResult logData;
	
	/**
 	 * the trophy change, stored here for translation and displaying
 	 * The data could be saved as an arry of sub data
 	 * that contains attacher and defender's delta, 
 	 * but unfortunately we have the whole data serialized, 
 	 * so we can not change it after saving out in the cache
 	 */
	private int trophyDelta;
	
	/**
	 * The parent target for event callbacks
	 */
	private BattleLogPopup parentPopup;	
	
	/**
 	 * the defender or attacker name
 	 */
	private string userName = string.Empty;
	
	/// <summary>
	/// True when the local player started this battle; every "which side" choice in Setup flips on
	/// this, so the labels show the opponent's name and the player's own trophy change.
	/// </summary>
	private bool Attacker {
		get {
			return (GameState.Authentication.PlatformUserId == logData.AttackerId);
		}
	}
	
	public void Setup( BattleLogPopup parent, PvpBattleResult data, bool victory )
	{
		parentPopup = parent;
		logData = data;
		
		// Update coin and material change
		if( CoinLabel != null ) {
			// Always use a negative number to show loss
			int coins = logData.TotalCoins;

			// Stored totals may be either sign; positive ones are flipped so the label always
			// reads as a loss, and zero stays zero.
			if (coins > 0)
				coins = -coins;

			CoinLabel.text = coins.ToString("N0");
		}
		
		if( MaterialLabel != null ) {
			// Always use a negative number to show loss
			int materials = logData.TotalMaterials;
			
			if (materials > 0)
				materials = -materials;
			
			MaterialLabel.text = materials.ToString("N0");
		}
		
		// always show power lost
		PowerLabel.text = JB.LocWithParams( "gatehouse_power_label", Hash.Create("amount", data.LastPower.ToString("N0")));

		// Display the trophy change
		trophyDelta = Attacker ? logData.AttackerTrophyDelta : logData.DefenderTrophyDelta;
		// No sign formatting is added, so gains show without a plus and losses keep the minus from
		// the data.
		TrophyLabel.text = trophyDelta.ToString( );
		
		// the name is the user being challenged in an attack
		userName = Attacker ? logData.DefenderName : logData.AttackerName;
		NameLabel.text = userName;
		// The timestamp is in seconds and is scaled to milliseconds here; the long suffix keeps
		// large values from overflowing int.
		DateLabel.text = Util.FormatChatTime (logData.BattleTimestamp * 1000L);

		// we toggle the current victory as if there has been a revenge, then this is the revenge
		// the victory must also be local to this data element as either victory can be seen
		if (victory || data.HasBeenRevenged)
			RevengeButton.SetActive(false);
		else
			RevengeButton.SetActive(true);

		// Toggle the icon depending on whether the base was defended
		if (logData.WasDefended)
			WasDefendedIcon.SetActive(true);
		else
			NoDefenseIcon.SetActive(true);
	}

	/// <summary>
	/// Closes the parent popup after asking for revenge, so Setup must have run first or
	/// parentPopup is null.
	/// </summary>
	public void OnRevenge()
	{
		// revenge!
		ServiceLocator.PvpManager.TryRevengePlayer(logData);
		parentPopup.Close();
	}
}
