/*
 * Parses an entity template's "Triggers" config into named trigger sets, each an array of
 * TriggerData under a trigger event name. The constants name the supported events, actions and
 * optional params. The static helpers turn each config dictionary into TriggerData or
 * NarrativeTriggerData, and each entry's position feeds its decision option event IDs. The upgrade
 * helpers walk the template's series and sum the first OnUpgradeComplete quantity of each
 * template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#pragma warning disable 414, 219
public class TriggerComponent : BaseComponent 
{
    
    // Supported Trigger Events
    public const string TRIGGER_ON_CLAIM = "OnClaim";
    /// <summary>
    /// Event names serve as keys under "Triggers", and GetTriggersByKey matches them exactly,
    /// including case.
    /// </summary>
    public const string TRIGGER_ON_COMPLETE = "OnComplete";
    public const string TRIGGER_ON_PLACE = "OnPlace";
    public const string TRIGGER_ON_RECYCLE = "OnRecycle";
    public const string TRIGGER_ON_LOAD = "OnLoad";
    public const string TRIGGER_ON_SCRIPTED_UX = "OnScriptedUX";
    public const string TRIGGER_ON_SCRIPT_COMPLETE = "OnScriptComplete";
    public const string TRIGGER_ON_START = "OnStart";
	public const string TRIGGER_ON_SUCCESS = "OnSuccess";
    public const string TRIGGER_ON_RESEARCH_COMPLETE = "OnResearchComplete";
	public const string TRIGGER_ON_GREATSUCCESS = "OnGreatSuccess";
	public const string TRIGGER_ON_CRITSUCCESS = "OnCriticalSuccess";
	public const string TRIGGER_ON_FAILURE = "OnFail";
	public const string TRIGGER_ON_UPGRADE_COMPLETE = "OnUpgradeComplete";
	public const string TRIGGER_ON_SELL = "OnSell";
    public const string TRIGGER_ON_VIEW = "OnView";						// triggers whenever a fixture or unit becomes visible
    public const string TRIGGER_ON_VIEW_ONCE = "OnViewOnce";              // triggers the first time a fixture or unit becomes visible
    public const string TRIGGER_ON_TRIGGERED = "OnTriggered";					// triggers when the associated event triggers
    // Combat Triggers
    public const string TRIGGER_ON_COMBAT_ENTRY_DAMAGED = "OnCombatEntryDamaged";
	public const string TRIGGER_ON_COMBAT_ENTRY_ABILITY_READY = "OnCombatEntryAbilityReady";
    public const string TRIGGER_ON_COMBAT_ENTRY_ABILITY_COMPLETE = "OnCombatEntryAbilityComplete";
    public const string TRIGGER_ON_COMBAT_ENTRY_DEATH = "OnCombatEntryDeath";

    public const string TRIGGER_ON_COMBAT_START = "OnCombatStart";
    public const string TRIGGER_ON_COMBAT_VICTORY = "OnCombatVictory";
    public const string TRIGGER_ON_COMBAT_DEFEAT = "OnCombatDefeat";

    // Quest Triggers
    public const string TRIGGER_ON_RECRUIT_START = "OnRecruitStart";

    //  Process Triggers
    public const string TRIGGER_ON_PROCESS_START = "OnProcessStart";

    // Supported Actions when triggering
    public const string ACTION_INCREMENT_COUNTER = "IncrementCounter";
    /// <summary>
    /// Action names are compared against each entry's ActionType string.
    /// </summary>
    public const string ACTION_GRANT_RESOURCE = "GrantResource";
    public const string ACTION_GRANT_HERO = "GrantHero";
    public const string ACTION_GRANT_CREATURE = "GrantCreature";
    public const string ACTION_GRANT_SHIELD = "GrantShield";
    public const string ACTION_GRANT_REFILL = "GrantRefill";
    public const string ACTION_DESCRIBE = "DescribeDialogBox";
    public const string ACTION_FTUE_SELECT_HERO = "FTUESelectHero";
    public const string ACTION_GAME_RULE_DESCRIBE = "GameRuleDialogBox";
    public const string ACTION_NARRATOR_LEFT = "NarratorLeftDialogBox";
	public const string ACTION_FILL_ABILITY_BAR = "FillAbilityBar";
    public const string ACTION_FINISH_COMBAT = "FinishCombat";
    public const string ACTION_NARRATOR_RIGHT = "NarratorRightDialogBox";
    public const string ACTION_QUEST_DETAILS_POPUP = "QuestDetailsPopup";
    public const string ACTION_SHOW_POPUP = "ShowPopup";

	public const string ACTION_SHOW_HUD_ELEMENT = "ShowHUDElement";
	public const string ACTION_START_UX_SCRIPT = "StartScriptedUX";
	public const string ACTION_ENABLE_ALL_INTERACTIONS = "EnableAllInteractions";
    public const string ACTION_DECISION_POINT = "DecisionPoint";
	public const string ACTION_LOOT_TABLE = "GrantLoot";
	public const string ACTION_START_COMBAT = "StartCombat";
	
	public const string ACTION_COMBAT_CONTROL = "CombatControl";
	
	public const string ACTION_REGISTER_FOR_PVP = "RegisterForPvP";
	public const string ACTION_LOAD_PVE_COMBAT = "LoadPVECombat";
	public const string ACTION_GO_HOME = "GoHome";

	public const string ACTION_PLAY_SOUND = "PlaySound";
	public const string ACTION_FADE_BACKGROUND_MUSIC = "FadeBackgroundMusic";
	public const string ACTION_WAIT = "Wait";

    public const string ACTION_SHOW_DAILY_BONUS = "ShowDailyBonus";

	// Optional Params for the various objects
	public const string PARAM_POPUP_TYPE = "PopupType";
	/// <summary>
	/// These are keys expected inside an entry's Params dictionary, which parseTriggerObj flattens
	/// into ParamArray.
	/// </summary>
	public const string PARAM_POPUP_IS_MODAL = "IsModal";
	public const string PARAM_POPUP_HIDE_HUD = "HideHUD";

    // Trigger Data
    public TriggerSet[] Data;
    public TriggerComponent()
    {
    }
    
	/// <summary>
	/// Base initialization runs first. A null config, or one without "Triggers", leaves Data unset.
	/// </summary>
	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);

        if(componentData != null && componentData.ContainsKey("Triggers"))
        {
            parseTriggerData(componentData.GetSubtree("Triggers"));
        }
    }

    protected void parseTriggerData(Dictionary<string, object> componentData)
    {
        // Builds one TriggerSet per key of the Triggers subtree, and each value is read as a list
        // of entry dictionaries; Data is then replaced as a whole.
        List<TriggerSet> setList = new List<TriggerSet>();
        foreach (string key in componentData.Keys)
        {
            TriggerSet setList_Item = new TriggerSet();
            setList_Item.Name = key;
            // Passes this component along so that decision options can be tagged with the template
            // ID.
            setList_Item.Data = populateTriggerArray(this, key, componentData[key] as List<object>);
            setList.Add(setList_Item);
        }
        // The set order follows the enumeration of the Triggers dictionary.
        Data = setList.ToArray();
    }

    // Return the TriggerData objects associated with the passed in key
    public TriggerData[] GetTriggersByKey(string key)
    {
        // A linear scan returns the first set with that name, and null when the event has no
        // triggers.
        foreach (TriggerSet ts in Data){
            if(ts.Name == key){
                return ts.Data;
            }
        }

        return null;
    }

   
    public static TriggerData[] populateTriggerArray(TriggerComponent comp, string triggerType, List<object> triggerData)
    {
        // The array is sized to the list so positions match config order, and each position is
        // passed on for building decision option IDs.
        TriggerData[] data = new TriggerData[triggerData.Count];
        int index = 0;
        
        foreach (object holderData in triggerData)
        {    
            Dictionary<string,object> triggerInfo = holderData as Dictionary<string, object>;
            data[index] = parseTriggerObj(comp, triggerType, triggerInfo, index);
            index++;
        }
        return data;
    }
 
    /// <summary>
    /// ActionType is the one required key, and the dictionary indexer throws KeyNotFoundException
    /// if it is absent. Every other key is copied only when present, otherwise the field keeps its
    /// default.
    /// </summary>
    public static TriggerData parseTriggerObj(TriggerComponent comp, string triggerType, Dictionary<string, object> tDict, int triggerIndex)
    {
        TriggerData cData = new TriggerData();
        cData.TriggerType = triggerType;
        cData.ActionType = tDict["ActionType"].ToString();
        // Only this one action is singled out, and action names are not otherwise checked at parse
        // time.
        if(cData.ActionType == ACTION_SHOW_POPUP){
            Debug.Log("Found it");
        }
        // optional members
        if (tDict.ContainsKey("ActionKey")) { cData.ActionKey = tDict["ActionKey"].ToString(); }

        if (tDict.ContainsKey("ActionQuantity")) { cData.ActionQuantity = Convert.ToDouble(tDict["ActionQuantity"]); }

        if (tDict.ContainsKey("ActionSpeaker")) { cData.ActionSpeaker = tDict["ActionSpeaker"].ToString(); }

        if (tDict.ContainsKey("ActionDialog")) { cData.ActionDialog = tDict["ActionDialog"].ToString(); }

        if (tDict.ContainsKey("ActionTitle")) { cData.ActionTitle = tDict["ActionTitle"].ToString(); }

        if (tDict.ContainsKey("ActionButtonText")) { cData.ActionButtonText = tDict["ActionButtonText"].ToString(); }

        if(tDict.ContainsKey("Requirements")) 
        {
            // The requirement list is wrapped in a set named "Requirements", and each element is
            // built by Requirement.Create.
            RequirementSet reqSet = new RequirementSet();
            reqSet.RequirementName = "Requirements";
            List<object> reqList = tDict["Requirements"] as List<object>;
            List<Requirement> theReqList = new List<Requirement>();
            if(reqList != null)
            {
                for(int i = 0; i < reqList.Count; ++i)
                {
                    Requirement req = Requirement.Create(reqList[i] as Dictionary<string, object>);
                    theReqList.Add(req);
                }
            } else {
                // A value that is not a list is logged as fatal, and the set still receives an
                // empty Requirements array.
                GameLog.fatal("REQUIREMENTS WAS NULL ");
            }
            reqSet.Requirements = theReqList.ToArray();
            cData.Requirements = reqSet;
        }

        if (tDict.ContainsKey("TriggerExtraFlags"))
        {
            List<object> flagsList = tDict["TriggerExtraFlags"] as List<object>;
            List<string> strList = new List<string>();
            foreach (var flag in flagsList)
            {
                strList.Add(flag.ToString());
            }
            cData.TriggerExtraFlags = strList.ToArray();
        }

        // Add optional params
        if(tDict.ContainsKey("Params")){
            // Flattens the params into alternating key and value strings: {"PopupType": "Reward",
            // "IsModal": true} becomes ["PopupType", "Reward", "IsModal", "True"], so each value
            // directly follows its key.
            Dictionary<string,object> param = tDict["Params"] as Dictionary<string,object>;
            List<string> paramList = new List<string>();
			foreach(var kvpObj in param) 
			{
				KeyValuePair<string,object> kvp = (KeyValuePair<string,object>)kvpObj;
                paramList.Add(kvp.Key);
                paramList.Add(kvp.Value.ToString());
			}
			cData.ParamArray = paramList.ToArray(); 
        }
        if(tDict.ContainsKey("TimerDuration"))
        {
            cData.TimerDuration = Convert.ToDouble(tDict["TimerDuration"]);
        }

        // New decision options - each one is a dict within this one
        if(tDict.ContainsKey("DecisionOptions") && comp != null)
        {
            // This runs only when a component is given, so callers passing null get no
            // DecisionOptions.
            List<object> decisionList = tDict["DecisionOptions"] as List<object>;
            List<DecisionOption> newDecisionList = new List<DecisionOption>();
            foreach(var dProp in decisionList)
            {
                // Every option in one entry shares this event ID; template T, trigger OnComplete
                // and index 2 give "T#OnComplete#2".
                string eventType = comp.GetEntityTemplateId() + "#" + triggerType + "#" + triggerIndex;
                newDecisionList.Add(DecisionOption.Create(eventType, dProp as Dictionary<string,object>));    
            }
            cData.DecisionOptions = newDecisionList.ToArray();
        }

        return cData;
    }

    /// <summary>
    /// Follows the same layout as populateTriggerArray, but produces NarrativeTriggerData.
    /// </summary>
    public static NarrativeTriggerData[] populateNarTriggerArray(TriggerComponent comp, string triggerType, List<object> triggerData)
    {
        NarrativeTriggerData[] data = new NarrativeTriggerData[triggerData.Count];
        int index = 0;

        foreach (object holderData in triggerData)
        {
            Dictionary<string,object> triggerInfo = holderData as Dictionary<string,object>;
            data[index] = parseNarTriggerObj(comp, triggerType, triggerInfo, index);
            index++;
        }
        return data;
    }

    /// <summary>
    /// Mirrors parseTriggerObj without Requirements and DecisionOptions, and ActionType is again
    /// required.
    /// </summary>
    public static NarrativeTriggerData parseNarTriggerObj(TriggerComponent comp, string triggerType, Dictionary<string, object> tDict, int triggerIndex)
    {
        NarrativeTriggerData cData = new NarrativeTriggerData();
        cData.TriggerType = triggerType;
        cData.ActionType = tDict["ActionType"].ToString();
        // optional members
        if (tDict.ContainsKey("ActionKey")) { cData.ActionKey = tDict["ActionKey"].ToString(); }

        if (tDict.ContainsKey("ActionQuantity")) { cData.ActionQuantity = Convert.ToDouble(tDict["ActionQuantity"]); }

        if (tDict.ContainsKey("ActionSpeaker")) { cData.ActionSpeaker = tDict["ActionSpeaker"].ToString(); }

        if (tDict.ContainsKey("ActionDialog")) { cData.ActionDialog = tDict["ActionDialog"].ToString(); }

        if (tDict.ContainsKey("ActionTitle")) { cData.ActionTitle = tDict["ActionTitle"].ToString(); }

        if (tDict.ContainsKey("ActionButtonText")) { cData.ActionButtonText = tDict["ActionButtonText"].ToString(); }

        if (tDict.ContainsKey("TriggerExtraFlags"))
        {
            List<object> flagsList = tDict["TriggerExtraFlags"] as List<object>;
            List<string> strList = new List<string>();
            foreach (var flag in flagsList)
            {
                strList.Add(flag.ToString());
            }
            cData.TriggerExtraFlags = strList.ToArray();
        }

        // Add optional params
        if(tDict.ContainsKey("Params")){
            Dictionary<string, object> param = tDict["Params"] as Dictionary<string,object>;
            List<string> paramList = new List<string>();
            foreach (var kvObj in param){
                KeyValuePair<string,object> kvp = (KeyValuePair<string,object>)kvObj;
                paramList.Add(kvp.Key);
                paramList.Add(kvp.Value.ToString());
            }
            cData.ParamArray = paramList.ToArray(); 
        }
        if(tDict.ContainsKey("TimerDuration"))
        {
            cData.TimerDuration = Convert.ToDouble(tDict["TimerDuration"]);
        }
        return cData;
    }

    /// <summary>
    /// Sums the ActionQuantity of the first OnUpgradeComplete trigger for each template that comes
    /// before the given one in its series; the given template itself is excluded. With quantities
    /// 5, 10 and 20 across a three-step series, the third step gets 15.
    /// </summary>
    public static double GetCurrentUpgradeValueWithGameObject(GameObject entityTemplate)
    {
        double value = 0d;
        List<GameObject> cycle = entityTemplate.GetAllEntityTemplatesInSeries();
        foreach (GameObject triggerGO in cycle)
        {
            // Stopping here keeps the current template and every later one out of the sum.
            if (triggerGO == entityTemplate)
                break;

            // Templates without a TriggerComponent add nothing.
            TriggerComponent trigger = triggerGO.GetComponent<TriggerComponent>();
            if (trigger != null){
                value += trigger.GetTriggersByKey(TriggerComponent.TRIGGER_ON_UPGRADE_COMPLETE)[0].ActionQuantity;
            }
        }
        return value;
    }

    public double GetCurrentUpgradeValue()
    {
       // Uses this component's own GameObject as the template.
       return GetCurrentUpgradeValueWithGameObject(this.gameObject);
    }

	// Returns the maximum value that an entity can produce when fully leveled
    public double GetMaxUpgradeValue()
    {
    	double value = 0d;
    	GameObject entityTemplate = this.gameObject;
        // Walks the same series without stopping, so the example series totals 5 + 10 + 20 = 35.
        List<GameObject> cycle = entityTemplate.GetAllEntityTemplatesInSeries();
        foreach (GameObject triggerGO in cycle)
        {
            TriggerComponent trigger = triggerGO.GetComponent<TriggerComponent>();
            if (trigger != null){
                value += trigger.GetTriggersByKey(TriggerComponent.TRIGGER_ON_UPGRADE_COMPLETE)[0].ActionQuantity;
            }
        }
        return value;
    }
}

/// <summary>
/// [Serializable] lets Unity serialize this pairing of an event name with its trigger entries.
/// </summary>
[Serializable]
public class TriggerSet
{
    public string Name;
    public TriggerData[] Data;
}
