using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Battle log popup.
/// </summary>
public class BattleLogPopup : PopupBehavior
{
	public UILabel Title;
	public UILabel DefensesWonLabel;
	public UILabel DefensesLostLabel;
	public UILabel AttacksWonLabel;
	public UILabel AttacksLostLabel;
	public UIGrid ScrollPanel;

	public UILabel BodyLabel;
	
	// Call this method to set up the Battle Log
	public void Setup( List<PvpBattleResult> battleLog )
	{
		Title.text = JB.Loc( "battle_log_title" );
		
		//obtain some values
		int defWon = GameState.Player.GetDefenseWins();
		int defLoss = GameState.Player.GetDefenseLosses();
		int attWon = GameState.Player.GetAttackWins();
		int attLoss = GameState.Player.GetAttackLosses();
		
		DefensesWonLabel.text = JB.LocWithParams( "battle_log_defenses_won", Hash.Create("number", defWon.ToString("N0")));
		DefensesLostLabel.text = JB.LocWithParams( "battle_log_defenses_loss", Hash.Create("number", defLoss.ToString("N0")));
		AttacksWonLabel.text = JB.LocWithParams( "battle_log_attacks_won", Hash.Create("number", attWon.ToString("N0")));
		AttacksLostLabel.text = JB.LocWithParams( "battle_log_attacks_loss", Hash.Create("number", attLoss.ToString("N0")));
		
		
		//Display a message to tell the player that the log is empty
		if(battleLog.Count == 0) {
			BodyLabel.gameObject.SetActive(true);			
		} else {
			BodyLabel.gameObject.SetActive(false);
		}
		
		
		//Sort the log, so the data get order by battle timestamp
		battleLog.Sort (CompareEntriesByTime);
		// Guild-mate battles are skipped only after the empty check, so a log holding only guild
		// attacks shows no rows and no empty message.
		foreach (PvpBattleResult attackResult in battleLog) {
			//ignore guild members
			if (GameState.Player.Guild != null 
			    && GameState.Player.Guild.GetGuildMember(attackResult.AttackerId) != null) {
				continue;
			}

			// A defense counts as won only when the defender gained trophies; a zero delta is
			// treated as a defeat.
			bool victory = attackResult.DefenderTrophyDelta > 0;
			string itemType = victory? "DefenseVictoryItem":"DefenseDefeatItem";
			GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk(itemType);

			// Get the BattleLogEntry child
			BattleLogEntry entry = go.GetComponent<BattleLogEntry>();
			
			// Setup element with log data
			entry.Setup(this, attackResult, victory); //we need to do this early so it does't set up a bad initial value in the update
			go.GetComponent<UIDragScrollView>().scrollView =  ScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			ScrollPanel.gameObject.AddChild(go);
			go.transform.localScale = Vector3.one;
		}
		
		// Repositions once after all rows are added, so the grid lays them out in sorted order.
		ScrollPanel.Reposition();
		
		// Signals readiness only after the rows exist, so the popup opens fully built.
		ServiceLocator.UIManager.OnPopupReady(this);
	}
	
	/**
	 * Helper static method for comparing two pvp log entries by battle timestamp, newest first.
	 */
	public static int CompareEntriesByTime( PvpBattleResult a, PvpBattleResult b ) {
		// Sort by battle timestamp value
		int aTimestamp = System.Convert.ToInt32( a.BattleTimestamp );
		// Timestamps are narrowed to int; Convert.ToInt32 throws OverflowException if a value
		// falls outside the int range.
		int bTimestamp = System.Convert.ToInt32( b.BattleTimestamp );
		// Larger timestamp sorts first, giving newest-first order; equal times keep no defined
		// order, since List.Sort is unstable.
		if ( aTimestamp > bTimestamp ) return -1;
		if ( bTimestamp > aTimestamp ) return 1;
		return 0;
	}
}
