/*
 * Plain container for per-session state: the auto-battle and dual-battle debug flags, cards gained
 * this session, and card pack preview maps.
 */
using System.Collections.Generic;

using UnityEngine;

public class Session {
	public bool AutoBattleEnabled;
	public bool DualBattleDebugEnabled;
	public List<string> CardsGainedThisSession = new List<string>();
	public Dictionary<string, object> PackPreviews = new Dictionary<string, object>();
	public Dictionary<string, object> CardPackPreviewsHidden = new Dictionary<string, object>();
}
