/*
 * Handles localized text lookup, placeholder substitution and analytics milestones. Loc and
 * LocWithParams take keys written either bare or as "Sheet::key". A bare key is read from the
 * General sheet. The result goes through StringExtensions2.ApplySubs, and LocWithParams then fills
 * {name} or {name,format} placeholders from a dictionary. Each Milestone helper maps one kind of
 * game event to fixed tracking tuples and forwards them through Milestone to ServiceLocator.Stats,
 * ignoring ids it does not list. In dev with GameConstants.USE_DOUBLE_DOUBLE set, every localized
 * string is returned twice, separated by a space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JB
{
	/// <summary>
	/// A null key returns a visible error text rather than throwing. A key containing "::" is split
	/// into sheet and key, so "Quests::abc" becomes Loc("abc", "Quests"). Only the first two
	/// segments are used. Any other key reads from the General sheet.
	/// </summary>
	public static string Loc(string key)
	{
		if (key == null)
		{
			return "ERROR: NULL KEY";
		}

		if (key.Contains("::"))
		{
			string[] arr = key.Split(new string[]{"::"}, StringSplitOptions.None);
			return JB.Loc(arr[1], arr[0]);
		}

		return JB.Loc(key, "General");
	}

	/// <summary>
	/// Only the one listed quest id emits a milestone; every other non-empty id does nothing.
	/// </summary>
	public static void QuestStartMilestone(string questId)
	{
		if (string.IsNullOrEmpty(questId))
		{
			return;
		}

		switch (questId)
		{
		case "e_quest_003_mq01_02":			JB.Milestone("quest", "start", "staffing1");		break;
		}
	}

	/// <summary>
	/// Looks the id up in the Classes, Resources, Items and General sheets in that order, and the
	/// first sheet holding the key wins. If no sheet has it, the raw template id is returned
	/// unchanged, so callers always get a non-null display string for a non-null id.
	/// </summary>
	public static string GetEntityFriendlyName(string entityTemplateId)
	{
		if (JB.HasKey(entityTemplateId, "Classes")) 
		{
			return JB.Loc(entityTemplateId, "Classes");
		} 
		else if (JB.HasKey(entityTemplateId, "Resources")) 
		{
			return JB.Loc(entityTemplateId, "Resources");
		} 
		else if (JB.HasKey(entityTemplateId, "Items")) 
		{
			return JB.Loc(entityTemplateId, "Items");
		} 
		else if (JB.HasKey(entityTemplateId, "General")) 
		{
			return JB.Loc(entityTemplateId, "General");
		}

		return entityTemplateId;
	}
	
	/// <summary>
	/// Hands the callback to the coroutine engine to run once the current frame has finished.
	/// </summary>
	public static void OnFrameEnd(TimeoutHandler cb) {
		ServiceLocator.CoroutineEngine.WaitTillEndOfFrame(cb);
	}

	/// <summary>
	/// Defers the callback with a 0.01-second timeout instead of a frame count.
	/// </summary>
	public static void OnNextFrame(TimeoutHandler cb) {
		ServiceLocator.CoroutineEngine.SetTimeout(0.01f, cb);
	}

	/// <summary>
	/// The three house training buildings share one milestone sequence, so they are passed to
	/// HouseOfXUpgradeMilestone to work out their number. Every other listed id maps straight to a
	/// fixed tag.
	/// </summary>
	public static void BuildingUpgradeMilestone(string buildingId)
	{
		if (string.IsNullOrEmpty(buildingId))
		{
			return;
		}

		switch (buildingId)
		{
		case "e_building_coinmine_01":			JB.Milestone("building", "upgraded", "mine1");		break;
		case "e_building_rig_01":				JB.Milestone("building", "upgraded", "well1");		break;
		case "e_building_house_int_train_01":
		case "e_building_house_str_train_01":
		case "e_building_house_agi_train_01":	HouseOfXUpgradeMilestone(buildingId);				break;
		case "e_building_armysize_01":			JB.Milestone("building", "upgraded", "garrison1");	break;
		case "e_building_guildhall_02":			JB.Milestone("building", "upgraded", "guildhall2");	break;
		case "e_building_gatehouse_01":			JB.Milestone("building", "upgraded", "gatehouse1");	break;
		case "e_building_foodproducer_01":		JB.Milestone("building", "upgraded", "farm1");		break;
		case "e_building_foodcapacity_01":		JB.Milestone("building", "upgraded", "silo1");		break;
		case "e_building_guildhall_03":			JB.Milestone("building", "upgraded", "guildhall3");	break;
		case "e_building_guildhall_04":			JB.Milestone("building", "upgraded", "guildhall4");	break;
		case "e_building_guildhall_05":			JB.Milestone("building", "upgraded", "guildhall5");	break;
		case "e_building_guildhall_06":			JB.Milestone("building", "upgraded", "guildhall6");	break;
		case "e_building_guildhall_07":			JB.Milestone("building", "upgraded", "guildhall7");	break;
		case "e_building_guildhall_08":			JB.Milestone("building", "upgraded", "guildhall8");	break;
		case "e_building_guildhall_09":			JB.Milestone("building", "upgraded", "guildhall9");	break;
		case "e_building_guildhall_10":			JB.Milestone("building", "upgraded", "guildhall10");	break;
		case "e_building_guildhall_11":			JB.Milestone("building", "upgraded", "guildhall11");	break;
		case "e_building_guildhall_12":			JB.Milestone("building", "upgraded", "guildhall12");	break;
		case "e_building_guildhall_13":			JB.Milestone("building", "upgraded", "guildhall13");	break;
		case "e_building_guildhall_14":			JB.Milestone("building", "upgraded", "guildhall14");	break;
		case "e_building_guildhall_15":			JB.Milestone("building", "upgraded", "guildhall15");	break;
		}	
	}

	/// <summary>
	/// Numbers the milestone by how many house training buildings exist. It starts at 1 for the
	/// building being upgraded and adds one for each of the other two base buildings on
	/// GameState.Map. Example: upgrading the int house with the str base present and the agi base
	/// absent gives 1 + 1 = "houseofx_2". GameState.Map must be set before this is called. An id
	/// other than the three houses emits nothing.
	/// </summary>
	public static void HouseOfXUpgradeMilestone(string entityId)
	{
		bool str = GameState.Map.HasBuilding("e_building_house_str_train_base");
		bool agi = GameState.Map.HasBuilding("e_building_house_agi_train_base");
		bool intel = GameState.Map.HasBuilding("e_building_house_int_train_base");

		if (entityId == "e_building_house_int_train_01")
		{
			int count = 1;
			if (str)
			{
				count++;
			}

			if (agi)
			{
				count++;
			}

			string milestone = "houseofx_" + count;
			JB.Milestone("building", "upgraded", milestone);
		}
		if (entityId == "e_building_house_str_train_01")
		{
			int count = 1;
			if (intel)
			{
				count++;
			}

			if (agi)
			{
				count++;
			}
			
			string milestone = "houseofx_" + count;
			JB.Milestone("building", "upgraded", milestone);
		}
		if (entityId == "e_building_house_agi_train_01")
		{
			int count = 1;
			if (intel)
			{
				count++;
			}
			
			if (str)
			{
				count++;
			}
			
			string milestone = "houseofx_" + count;
			JB.Milestone("building", "upgraded", milestone);
		}
	}

	/// <summary>
	/// The cases include the "Quests::" sheet prefix, so callers must pass the full prefixed key,
	/// not the bare one.
	/// </summary>
	public static void NarrativeDisplayMilestone(string locKey)
	{
		if (string.IsNullOrEmpty(locKey))
		{
			return;
		}

		switch (locKey)
		{
		case "Quests::e_uxscript_combat_ftue_01_intro_02_01_f":	JB.Milestone("narrative", "combat", "use_althea");			break;
		case "Quests::e_uxscript_combat_ftue_01_intro_02_02_m":	JB.Milestone("narrative", "combat", "use_darrow");			break;
		case "Quests::e_uxscript_combat_ftue_01_intro_02_03_f":	JB.Milestone("narrative", "combat", "use_peridel");			break;
		}		
	}

	public static void StartUXScriptMilestone(string scriptEntityTemplateId)
	{
		if (string.IsNullOrEmpty(scriptEntityTemplateId))
		{
			return;
		}

		switch (scriptEntityTemplateId)
		{
		case "e_uxscript_info_01":				JB.Milestone("narrative", "town", "build_portal");			break;
		case "e_uxscript_info_05":				JB.Milestone("narrative", "town", "build_mine");			break;
		case "e_uxscript_info_07":				JB.Milestone("narrative", "town", "start_recruit");			break;
		case "e_uxscript_info_02":				JB.Milestone("narrative", "town", "build_archon_well");		break;
		case "e_uxscript_info_08":				JB.Milestone("narrative", "town", "build_house_1");			break;
		case "e_uxscript_info_06":				JB.Milestone("narrative", "town", "build_garrison");		break;
		case "e_uxscript_ftue_complete":		JB.Milestone("narrative", "combat", "ftue3_start");			break;
		case "e_uxscript_ftuequest_03":			JB.Milestone("narrative", "town", "ftue3_town_loaded");		break;
		}
	}

	public static void EndUXScriptMilestone(string scriptEntityTemplateId)
	{
		if (string.IsNullOrEmpty(scriptEntityTemplateId))
		{
			return;
		}

		switch (scriptEntityTemplateId)
		{
		case "e_uxscript_PVP_tutorial_01":		JB.Milestone("narrative", "combat", "ftue1_start");		break;
		case "e_uxscript_003_mq03_03_a":		JB.Milestone("narrative", "combat", "ftue2_start");		break;
		case "e_uxscript_PVP_tutorial_02_a":	JB.Milestone("combat", "use_ability", "althea");		break;
		case "e_uxscript_PVP_tutorial_02_c":	JB.Milestone("combat", "use_ability", "darrow");		break;
		case "e_uxscript_PVP_tutorial_02_e":	JB.Milestone("combat", "use_ability", "peridel");		break;
		case "e_uxscript_build_portal":			JB.Milestone("building", "upgraded", "portal");			break;
		}
	}

	/// <summary>
	/// Both the script id and the UI element name are required. A milestone fires only for the
	/// listed script and element pairs.
	/// </summary>
	public static void SpotlightUIMilestone(string scriptEntityTemplateId, string ui)
	{
		if (string.IsNullOrEmpty(scriptEntityTemplateId) || string.IsNullOrEmpty(ui))
		{
			return;
		}

		switch (scriptEntityTemplateId)
		{
		case "e_uxscript_buildarchonwell":
			{
				if (ui == "BtnStore")
				{
					JB.Milestone("ui", "tapped", "open_shop_archon_well");	
				}
				else if (ui == "Shop_e_building_rig_00")
				{
					JB.Milestone("ui", "tapped", "archon_well");	
				}
			}
			break;

		case "e_uxscript_ftuequest_03":
			{
				if (ui == "BtnQuest")
				{
					JB.Milestone("ui", "tapped", "ftue3_quest_hud_button");	
				}
				else if (ui == "CompleteButton")
				{
					JB.Milestone("ui", "tapped", "ftue3_quest_complete_button");	
				}
			}
			break;
		}
	}

	public static void SpotlightFixtureMilestone(string buildingId)
	{
		if (string.IsNullOrEmpty(buildingId))
		{
			return;
		}
	}

	/// <summary>
	/// Covers the same three combat ids as the progress and end helpers, so keep those three
	/// switches in step.
	/// </summary>
	public static void StartCombatMilestone(string combatEntityTemplateId)
	{
		if (string.IsNullOrEmpty(combatEntityTemplateId))
		{
			return;
		}

		switch (combatEntityTemplateId)
		{
		case "e_combat_ftue_attack":		JB.Milestone("combat", "start", "ftue1");			break;
		case "e_combat_003_mq03_03":		JB.Milestone("combat", "start", "ftue2");			break;
		case "e_combat_003_sq03_01":		JB.Milestone("combat", "start", "ftue3");			break;
		}
	}

	/// <summary>
	/// The progress value is appended to the tag as is, so progress 3 in the first combat yields
	/// "ftue1_progress_3".
	/// </summary>
	public static void CombatProgressMilestone(string combatEntityTemplateId, int progress)
	{
		if (string.IsNullOrEmpty(combatEntityTemplateId))
		{
			return;
		}

		switch (combatEntityTemplateId)
		{
		case "e_combat_ftue_attack":		JB.Milestone("combat", "progress", "ftue1_progress_" + progress);			break;
		case "e_combat_003_mq03_03":		JB.Milestone("combat", "progress", "ftue2_progress_" + progress);			break;
		case "e_combat_003_sq03_01":		JB.Milestone("combat", "progress", "ftue3_progress_" + progress);			break;
		}
	}

	/// <summary>
	/// Unlike start and progress, this also tags the end of the first campaign combat.
	/// </summary>
	public static void EndCombatMilestone(string combatEntityTemplateId)
	{
		if (string.IsNullOrEmpty(combatEntityTemplateId))
		{
			return;
		}

		switch (combatEntityTemplateId)
		{
		case "e_combat_ftue_attack":			JB.Milestone("combat", "end", "ftue1");				break;
		case "e_combat_003_mq03_03":			JB.Milestone("combat", "end", "ftue2");				break;
		case "e_combat_003_sq03_01":			JB.Milestone("combat", "end", "ftue3");				break;
		case "e_combat_pve_campaign01_01":		JB.Milestone("combat", "end", "campaign1");			break;
		}
	}

	/// <summary>
	/// The caller's first argument fills the Phylum slot, and unused trailing levels stay null.
	/// Milestone("combat", "start", "ftue1") therefore passes null for Family and Genus.
	/// </summary>
	public static void Milestone(
		string Phylum,
		string Class = null,
		string Order = null,
		string Family = null,
		string Genus = null)
	{
		ServiceLocator.Stats.Milestone(Phylum, Class, Order, Family, Genus);
	}

	/// <summary>
	/// Gets a Localized string for the Screen Text from the given sheet
	/// of the Localization catalog
	/// </summary>
	public static string Loc(string key, string sheet)
	{
		// Example: a string "Attack" comes back as "Attack Attack". Language.Get and ApplySubs run
		// twice in this branch.
		if (GameConstants.USE_DOUBLE_DOUBLE && GameConstants.ENVIRONMENT == "dev") {
			return StringExtensions2.ApplySubs(Language.Get(key, sheet)) + " " + StringExtensions2.ApplySubs(Language.Get(key, sheet));
		} else {
			return StringExtensions2.ApplySubs(Language.Get(key, sheet));
		}
	}

	/// <summary>
	/// Determines if a loc key exists without spitting out an error. Useful if you want to display an empty string and not null entry
	/// </summary>
	public static bool HasKey(string key, string sheet = "General")
	{
		return Language.HasKey(key, sheet);
	}

	/// <summary>
	/// Resolves "Sheet::key" the same way as Loc, defaulting to the General sheet.
	/// </summary>
	public static string LocWithParams(string key, Dictionary<string, string> sub)
	{
		if (key.Contains("::"))
		{
			string[] arr = key.Split(new string[]{"::"}, StringSplitOptions.None);
			return LocWithParams(arr[1], arr[0], sub);
		}

		return JB.LocWithParams(key, "General", sub);
	}

	/// <summary>
	/// Runs in three passes. It first scans the localized text for brace-delimited tokens, then
	/// applies each supplied value to its matching token. Last, it swaps any token still unfilled
	/// for "???", so no raw placeholder reaches the screen.
	/// </summary>
	public static string LocWithParams(string key, string sheet,  Dictionary<string, string> sub)
	{
		string str = StringExtensions2.ApplySubs(Language.Get(key, sheet));

		Dictionary<string, LocalizationToken> tokens = new Dictionary<string, LocalizationToken>();

		// Records the index of the latest '{' seen. A second '{' before a '}' moves it, so in
		// "{a{b}" only "{b}" is taken as a token.
		int start = -1;
		for (int i = 0; i < str.Length; i++)
		{
			if (str[i] == '{')
			{
				start = i;
			}

			if (str[i] == '}' && start >= 0)
			{
				// The token keeps its braces because it is the exact text to replace. The name and
				// format come from the trimmed inner part, so "{count,NumberFormat}" yields name
				// "count" and format "NumberFormat". Only the first two comma-separated pieces are
				// read.
				string token = str.Substring(start, (i - start) + 1);
				string sanitized = token.Substring(1, token.Length - 2).Trim();

				LocalizationToken newToken = new LocalizationToken();

				newToken.ReplaceTarget = token;

				string name = string.Empty;
				// Tokens without a comma use the string format, which DoSubstitution passes
				// through unchanged.
				string format = LangConstants.STRING_FORMAT;

				if (sanitized.Contains(","))
				{
					string[] splitToken = sanitized.Split(',');
					name = splitToken[0];
					format = splitToken[1];
				}
				else
				{
					name = sanitized;
				}

				newToken.Format = format;
				newToken.Name = name;
				newToken.Supplied = false;
				// Tokens are keyed by name, so a later token with the same name replaces the
				// earlier entry.
				tokens[name] = newToken;
			}
		}

		// A supplied key with no matching token is logged at info level and otherwise ignored.
		foreach (KeyValuePair<string, string> kvp in sub)
		{
			if (tokens.ContainsKey(kvp.Key))
			{
				str = tokens[kvp.Key].DoSubstitution(str, kvp.Value);
			}
			else
			{
				GameLog.info("[LOCALIZATION WARN] " + kvp.Key + " could not be substituted");
			}
		}

		// This pass logs each token with no supplied value as an error and replaces its
		// placeholder text with "???".
		foreach (KeyValuePair<string, LocalizationToken> kvp in tokens)
		{
			if (!kvp.Value.Supplied)
			{
				GameLog.error("[LOCALIZATION ERROR] " + kvp.Key + " token was not provided");
				str = tokens[kvp.Key].DoEmptyReplacement(str);
			}
		}

		// Same dev-only duplication as Loc, applied after substitution.
		if (GameConstants.USE_DOUBLE_DOUBLE && GameConstants.ENVIRONMENT == "dev") {
			return str + " " + str;
		} else {
			return str;
		}
	}
}

/// <summary>
/// Describes one placeholder found in a localized string. Supplied records whether its text has
/// been replaced yet.
/// </summary>
public class LocalizationToken
{
	public string Name;
	public string Format;
	public string ReplaceTarget;
	public bool Supplied;

	/// <summary>
	/// For NumberFormat, the value is parsed with Convert.ToInt32 and printed with the "D" format,
	/// so "42" stays "42", and a non-numeric value makes Convert.ToInt32 throw. Replace swaps every
	/// occurrence of the placeholder. Supplied is set even when the placeholder was not present.
	/// </summary>
	public string DoSubstitution(string source, string param)
	{
		string supplied = null;

		switch (this.Format)
		{
		case LangConstants.NUMBER_FORMAT:
			{
				supplied = Convert.ToInt32(param).ToString("D");
			}
			break;

		default:
			{
				supplied = param;
			}
			break;
		}

		string result = source.Replace(this.ReplaceTarget, supplied);
		this.Supplied = true;

		return result;
	}

	/// <summary>
	/// Marks the token as handled so callers can tell it was filled, though only with the "???"
	/// marker.
	/// </summary>
	public string DoEmptyReplacement(string source)
	{
		string result = source.Replace(this.ReplaceTarget, "???");
		this.Supplied = true;

		return result;
	}
}

/// <summary>
/// Holds sheet names for the sheet argument of Loc and HasKey, plus the format names matched
/// against a token's format. In this code only NUMBER_FORMAT gets special handling; other formats
/// pass the value through.
/// </summary>
public class LangConstants 
{
	public const string GENERAL_SHEET = "General";
	public const string BUILDINGS_SHEET = "Buildings";
	public const string CLASSES_SHEET = "Classes";
	public const string CARDS_SHEET = "Cards";
	public const string GEAR_SHEET = "Gear";
	public const string RESOURCE_SHEET = "Resources";
	public const string RESEARCH_SHEET = "Research";
	public const string ACHIEVEMENT_SHEET = "Achievements";
	public const string ABILITIES_SHEET = "Abilities";
	public const string NOTIFICATIONS_SHEET = "Notifications";
	public const string ABILITY_DESC_SHEET = "Ability Descriptions";
	public const string ITEMS_SHEET = "Items";
	public const string JOBS_SHEET = "Jobs";
	public const string MAP_SHEET = "Maps";
	public const string MARKET_SHEET = "MarketItems";
	public const string MISSION_SHEET = "Missions";
	public const string STRING_FORMAT = "StringFormat";
	public const string NUMBER_FORMAT = "NumberFormat";
	public const string DATE_FORMAT = "DateFormat";
	public const string TRAIN_TITLE_SHEET = "Train Titles";
	public const string TRAIN_DESC_SHEET = "Train Descriptions";
	public const string TRAIT_SHEET = "Traits";
	public const string EVENTS_SHEET = "Events";
	public const string LEADERBOARD_SHEET = "Leaderboards";
	public const string LEADERBOARD_REWARDS_SHEET = "Leaderboard Rewards";
	public const string SYSTEM_SHEET = "System";
	public const string LIMITED_TIME_OFFERS_SHEET = "LimitedTimeOffers";
	public const string QUESTS_SHEET = "Quests";
}
