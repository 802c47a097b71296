/*
 * Holds trigger definitions and runs them. DecisionOption.Create builds a choice from a parsed
 * dictionary. TriggerData and NarrativeTriggerData carry one action each, with optional key/value
 * parameters. TriggerManager.TriggerAction waits for any scene transition to finish, then starts a
 * coroutine that walks the trigger array in order and acts on each ActionType. Narration-style
 * triggers are gathered into one QuestNarrationPopup, which is either the popup already showing or
 * a new one that is initialised once every trigger has been queued. If no trigger passes its
 * requirements and PvP combat is running, combat is resumed so a scripted pause does not stall it.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;

//Used to parse a dictionary with definition parameters into localized variables without moving these variables
//to inherited classes.
[Serializable]
public class DecisionOption
{
	public string ID;
	public string Text;
	public bool isDefault;
	public RequirementSet Requirements = null;
	public NarrativeTriggerData[] Triggers;

    public DecisionOption ()
    {

    }

	/// <summary>
	/// Every key is optional, and a missing key leaves the matching field at its default. For
	/// example, a dictionary holding only "Text" gives an option with no Requirements and null
	/// Triggers.
	/// </summary>
	public static DecisionOption Create(string id, Dictionary<string, object> data)
	{
        DecisionOption option = new DecisionOption ();
        option.ID = id;

        if (data.ContainsKey ("Text"))
        {
            option.Text = data ["Text"].ToString ();
        }

        if (data.ContainsKey ("IsDefault"))
        {
            option.isDefault = data.SafeGetBool ("IsDefault", false);
        }

        if (data.ContainsKey ("Requirements"))
		{
			// The set is named "Requirements" whatever the source, and its array is filled even
			// when the list is missing, so callers see an empty array rather than a null one.
			RequirementSet reqSet = new RequirementSet ();
			reqSet.RequirementName = "Requirements";
			List<object> reqData = data ["Requirements"] as List<object>;
			List< Requirement> reqList = new List< Requirement>();
			if (reqData != null) {
				for (int i = 0; i < reqData.Count; i++) {
					Requirement req = Requirement.Create(reqData[i] as Dictionary<string, object>);
					reqList.Add(req);
				}
			} else {
				// The option is still returned with an empty requirement array after this log
				// call; building does not stop here.
				GameLog.fatal ("REQUIREMENTS WAS NULL ");
			}
			reqSet.Requirements = reqList.ToArray ();
            option.Requirements = reqSet;
		}

		if (data.ContainsKey("Triggers"))
		{
			// The first argument is null and the trigger kind is fixed to "DecisionPoint" for
			// every option's triggers.
			option.Triggers = TriggerComponent.populateNarTriggerArray(null, "DecisionPoint", data["Triggers"] as List<object>);
		}

		return option;
	}
}

//Individual trigger such as a Grant or a Dialog action
[Serializable]
public class TriggerData
{
	//Type of trigger
	public string TriggerType;
	//The action performed by this trigger, such as SHOW_MESSAGE, etc
	public string ActionType;    
	//The action of the key - used for all grant actions for instance; also used for gobuy for instance
	public string ActionKey;
	//The quantity the action should perform; used for all grants
	public double ActionQuantity;
	//A tidbit of data such as Dialogs speaker
	public string ActionSpeaker;
	//A dialog for instance
	public string ActionDialog;

	/// <summary>
	/// Narration handling treats an empty title the same as null.
	/// </summary>
	public string ActionTitle;

	/// <summary>
	/// An empty string counts as unset; narration passes null to the popup instead.
	/// </summary>
	public string ActionButtonText;
	//Timer duration for any triggers that cause execution delays
	public double TimerDuration;
	//Any other data points we may have;  used differently for each action
	public string[] TriggerExtraFlags;
	//Param Array to help ease setup of dictionaries
	public string[] ParamArray;
	//All of the optional parameters that must exist in order for this trigger to be run
	public RequirementSet Requirements = null;

	/// <summary>
	/// Passed to the narration popup for decision dialogs, and scanned by
	/// ParseDecisionsForLootRolls for options whose triggers contain GrantLoot.
	/// </summary>
	public DecisionOption[] DecisionOptions;
	//Param Dictionary to access the data
	protected Dictionary<string, object> m_Parameters = null;

	public TriggerData()
    {

    }

	/// <summary>
	/// Return True if this a Narration Trigger
	/// </summary>
	public bool IsNarrationTrigger
	{
		// DescribeDialogBox and GameRuleDialogBox are not counted here, although RunTriggerAction
		// also sends them to the narration popup.
		get { return ActionType == "NarratorLeftDialogBox" || ActionType == "NarratorRightDialogBox" || ActionType == "DecisionPoint"; }
	}

	/// <summary>
	/// Built lazily on first read and cached in m_Parameters, so later changes to ParamArray are
	/// not seen. ParamArray is read as alternating key, value pairs and must have an even length.
	/// For example, ["Time","2.5"] gives {"Time":"2.5"}. A repeated key keeps its last value.
	/// </summary>
	public Dictionary<string, object> Params
	{
		get
		{
			if (m_Parameters == null)
			{
				m_Parameters = new Dictionary<string, object>();
				if (ParamArray != null)
				{
					for (int i = 0; i < ParamArray.Length; i += 2)
					{
						// Indexer assignment rather than Add, so a duplicate key overwrites
						// instead of throwing.
						m_Parameters[ParamArray[i]] = ParamArray[i + 1];
					}
				}
			}
			return m_Parameters;
		}
	}
}

//Individual trigger such as a Grant or a Dialog action
[Serializable]
public class NarrativeTriggerData
{
	//Type of trigger
	public string TriggerType;
	//The action performed by this trigger, such as SHOW_MESSAGE, etc
	public string ActionType;    
	//The action of the key - used for all grant actions for instance; also used for gobuy for instance
	public string ActionKey;
	//The quantity the action should perform; used for all grants
	public double ActionQuantity;
	//A tidbit of data such as Dialogs speaker
	public string ActionSpeaker;
	//A dialog for instance
	public string ActionDialog;

	/// <summary>
	/// Copied onto TriggerData by TriggerNarrativeAction; empty counts as no title.
	/// </summary>
	public string ActionTitle;

	/// <summary>
	/// Copied onto TriggerData by TriggerNarrativeAction; empty means the popup's default button
	/// text.
	/// </summary>
	public string ActionButtonText;
	//Timer duration for any triggers that cause execution delays
	public double TimerDuration;
	//Any other data points we may have;  used differently for each action
	public string[] TriggerExtraFlags;
	//Param Array to help ease setup of dictionaries
	public string[] ParamArray;
	//Param Dictionary to access the data
	protected Dictionary<string, object> m_Parameters = null;
	/// <summary>
	/// Return True if this a Narration Trigger
	/// </summary>
	public bool IsNarrationTrigger
	{
		get { return ActionType == "NarratorLeftDialogBox" || ActionType == "NarratorRightDialogBox" || ActionType == "DecisionPoint"; }
	}

	/// <summary>
	/// Same lazy key/value parsing as TriggerData.Params: pairs come from ParamArray, the cache is
	/// built once, and the length must be even.
	/// </summary>
	public Dictionary<string, object> Params
	{
		get
		{
			if (m_Parameters == null)
			{
				m_Parameters = new Dictionary<string, object>();
				if (ParamArray != null)
				{
					for (int i = 0; i < ParamArray.Length; i += 2)
					{
						m_Parameters[ParamArray[i]] = ParamArray[i + 1];
					}
				}
			}
			return m_Parameters;
		}
	}
}

public class TriggerManager
{
	/// <summary>
	/// Converts narrative triggers into TriggerData and runs them through the normal path.
	/// NarrativeTriggerData has no Requirements or DecisionOptions, so the copies have those fields
	/// null and always pass the requirement check in RunTriggerAction.
	/// </summary>
	public void TriggerNarrativeAction(string etId, NarrativeTriggerData[] narTriggers, Dictionary<string, object> ExtraData, bool forceImmediate = false)
	{

		TriggerData[] trigData = new TriggerData[narTriggers.Length];
		for (int i = 0; i < narTriggers.Length; i++)
		{
			trigData[i] = new TriggerData();
			trigData[i].ActionButtonText = narTriggers[i].ActionButtonText;
			trigData[i].ActionDialog = narTriggers[i].ActionDialog;
			trigData[i].ActionKey = narTriggers[i].ActionKey;
			trigData[i].ActionQuantity = narTriggers[i].ActionQuantity;
			trigData[i].ActionSpeaker = narTriggers[i].ActionSpeaker;
			trigData[i].ActionTitle = narTriggers[i].ActionTitle;
			trigData[i].ActionType = narTriggers[i].ActionType;
			// The array reference is shared, not copied; the copy builds its own Params cache from
			// it on first use.
			trigData[i].ParamArray = narTriggers[i].ParamArray;
			trigData[i].TimerDuration = narTriggers[i].TimerDuration;
			trigData[i].TriggerExtraFlags = narTriggers[i].TriggerExtraFlags;
			trigData[i].TriggerType = narTriggers[i].TriggerType;
		}

		TriggerAction(etId, trigData, ExtraData, forceImmediate);
	}

    /// <summary>
    /// When a scene transition is under way, the same call is re-issued from the completion
    /// callback, so it checks the transition state again before running. Otherwise the triggers run
    /// as a coroutine, which lets "Wait" pause the rest of the sequence.
    /// </summary>
    public void TriggerAction(string etId, TriggerData[] triggers, Dictionary<string, object> ExtraData = null, bool forceImmediate = false)
	{
		if (ServiceLocator.SceneManager.IsSceneTransitioning)
		{
			ServiceLocator.SceneManager.OnSceneTransitionCompleteCallback += () =>
			{
				TriggerAction(etId, triggers, ExtraData, forceImmediate);
			};
		}
		else
		{
			ServiceLocator.CoroutineEngine.StartCoroutine(RunTriggerAction(etId, triggers, ExtraData, forceImmediate));
		}
	}

	/// <summary>
	/// Walks the triggers in array order, skipping any whose requirements fail against ExtraData.
	/// Each remaining trigger acts by its ActionType, and unknown types do nothing. Narration
	/// triggers share one popup across the whole call.
	/// </summary>
	public IEnumerator RunTriggerAction(string etId, TriggerData[] triggers, Dictionary<string, object> ExtraData, bool forceImmediate = false)
	{
		// Runs on the full array before any requirement filtering.
		ServiceLocator.UIManager.ParseTriggersForConversation(etId, triggers);

		QuestNarrationPopup narrationPopup = null;
		bool appendedToExistingPopup = false;
		// -1 means a new popup keeps its own order. When appending to an open narration popup,
		// entries are inserted from index 1 onward, one slot per narration trigger, so they keep
		// their order after the current entry.
		int targetIndex = -1;
		if (ServiceLocator.UIManager.CurrentPopup is QuestNarrationPopup)
		{
			narrationPopup = ServiceLocator.UIManager.CurrentPopup as QuestNarrationPopup;
			appendedToExistingPopup = true;
			targetIndex = 1;
		}

		bool hasActionTrigger = false;
        // Null when the active scene is not a MapScene; the ShowDailyBonus, FTUESelectHero and
        // EnableAllInteractions cases dereference it.
        MapScene theActiveScene = ServiceLocator.SceneManager.GetActiveScene () as MapScene;

        for (int i = 0; i < triggers.Length; i++)
        {
            TriggerData trigger = triggers[i];

			if(trigger.Requirements != null && trigger.Requirements.Requirements != null && trigger.Requirements.CheckAndMeetRequirements(ExtraData) == false)
	        {
				continue;
			}

			// Set once any trigger passes its requirements, even if its ActionType matches no
			// case; this decides the combat resume at the end.
			hasActionTrigger = true;

			// Only affects how a new narration popup is created: opened at once rather than
			// queued.
			bool immediateQueue = false;
			if (trigger.TriggerExtraFlags != null)
			{
				for (int j = 0; j < trigger.TriggerExtraFlags.Length; j++)
				{
					if (trigger.TriggerExtraFlags[j] == "immediate")
					{
						immediateQueue = true;
					}
				}
			}

			switch(trigger.ActionType)
			{
                case "Wait":
			        {
				        if(trigger.Params.ContainsKey("Time"))
					        yield return new WaitForSeconds((float)System.Convert.ToDouble(trigger.Params["Time"]));
			        }
			        break;

				case "IncrementCounter":
					{
						// The quantity is truncated to an int. The transaction then sends the
						// counter's new total, not the increment.
						GameState.Player.incrementCounter (trigger.ActionKey, (int)trigger.ActionQuantity);
						new SetPlayerValueTransaction(trigger.ActionKey, GameState.Player.GetCounterValue(trigger.ActionKey), false).queue();
					}
					break;

				case "GoHome":
					{
						if (ServiceLocator.SceneManager.ActiveScene != "MapScene")
						{
							ServiceLocator.SceneManager.ShowScene("MapScene");
						}
					}
					break;

				case "FinishCombat":
					{
						ServiceLocator.CombatManager.Finish(true);
					}
					break;

				case "GrantLoot":
					{
						if(ExtraData != null && ExtraData.ContainsKey("DecisionId"))
						{
							// Both "DecisionId" and "Choice" must be present together; only
							// DecisionId is checked before Choice is read.
							string decisionId = ExtraData["DecisionId"].ToString();
							string choice = ExtraData["Choice"].ToString();
							// Pending grants are looked up by decision id and choice joined with
							// '#'. For example, decision "d1" with choice "2" uses "d1#2".
							List<Grant> rollBasedGrantsToGive = GameState.Player.GetPendingGrants(decisionId+"#"+choice);
							foreach(Grant g in rollBasedGrantsToGive)
							{
								ServiceLocator.Rewards.DoGrant(g);
							}
						}
					}
					break;

				case "FillAbilityBar":
					{
						if (ServiceLocator.PvpManager.IsCombatRunning && ServiceLocator.CombatManager.round != null)
						{
							foreach (CombatEntryComponent combatEntry in ServiceLocator.CombatManager.Offense.Entries.Values)
							{
								string actionKey = trigger.ActionKey;
								// An empty key or "ALL" fills every offensive entry; otherwise
								// only entries whose template id equals the parsed target are
								// filled. Each one is set to the tuned energy maximum.
								if (string.IsNullOrEmpty(actionKey) || actionKey.ToUpper() == "ALL" || Util.ParseTarget(actionKey) == combatEntry.EntityTemplateId)
								{
									ServiceLocator.CombatManager.round.SetMeter(combatEntry.EntityId, (int)MasterTuningComponent.Instance.ENERGYMax);
								}
							}
						}
					}
					break;

				case "GrantResource":
					{
                        Grant grant = new Grant();
                        grant.GrantType = "ResourceGrant";
                        grant.EntityTemplateId = trigger.ActionKey;
                        grant.Value = (double)trigger.ActionQuantity;

						// Source is chosen by which component the triggering template carries. If
						// the template is not found, Source stays unset while SourceId is still
						// set.
						GameObject etGO = ServiceLocator.EntityTemplates.getEntityTemplateByName(etId);
						if (etGO != null)
						{
							if (etGO.GetComponent<QuestComponent>() != null)
							{
								grant.Source = "quest";
							}
							else if (etGO.GetComponent<InAppPurchaseComponent>() != null)
							{
								grant.Source = "iap";
							}
							else
							{
								grant.Source = "unknown";
							}
						}
                        grant.SourceId = etId;

						if(ExtraData != null && ExtraData.ContainsKey(grant.EntityTemplateId))
						{
							// A value in ExtraData under the resource's template id scales the
							// grant. It must be a boxed double, because the cast unboxes. For
							// example, quantity 50 and ExtraData["gold"] = 2.0 grant 100.
							grant.Value = (double)ExtraData[grant.EntityTemplateId] * grant.Value;
						}
						
						ServiceLocator.Rewards.DoGrant(grant);
						// The amount sent to the server is truncated to an int, while the local
						// grant keeps the full double.
						new AdminGrantResourceTransaction(grant.EntityTemplateId, (int)grant.Value).queue();
					}
					break;

				case "GrantHero":
					{
						ServiceLocator.Rewards.DoGrant(new Grant { GrantType = "HeroGrant", EntityTemplateId = trigger.ActionKey, Value = trigger.ActionQuantity, Source = "trigger", SourceId = etId });
					}
					break;

				case "GrantCreature":
					{
						// The creatures join the units stored in the town's first crafting building.
						EntityPersistentData barracks = new List<EntityPersistentData>(GameState.Map.Fixtures.Values).Find(fixture => fixture.PvpCrafting != null);
						// When no fixture has PvpCrafting, the loop does not run and nothing is
						// granted. The quantity is truncated, so 2.9 creates two units.
						for (int c = 0; barracks != null && c < (int)trigger.ActionQuantity; c++)
						{
							EntityPersistentData unit = ServiceLocator.EntityTemplates.createEntityByName(trigger.ActionKey).GetData();
							barracks.PvpCrafting.StoredUnits[unit.EntityId] = unit;
						}
					}
					break;

				case "GrantShield":
					{
						// ActionQuantity seconds, added to any shield still up.
						double now = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
						// Taking the later of the current end and now means an expired shield
						// starts from now. For example, with now = 900 and quantity 300, an end of
						// 1000 becomes 1300, and an end of 800 becomes 1200.
						GameState.Player.ShieldEndTime = Math.Max(GameState.Player.ShieldEndTime, now) + trigger.ActionQuantity;
					}
					break;

				case "GrantRefill":
					{
						// RefillAmount is a fraction of the resource's capacity, limited to the room left.
						string refillResource = trigger.Params.SafeGetString("EntityTemplateId");
						double cap = GameState.Player.GetMaxValue(refillResource);
						// With capacity 1000, RefillAmount "0.25" and 900 held, min(250, 100)
						// gives 100. The "RefillAmount" parameter must exist, or the indexer
						// throws.
						double refill = Math.Min(Convert.ToDouble(trigger.Params["RefillAmount"]) * cap, cap - GameState.Player.GetResourceValue(refillResource));
						// Room left is negative when the resource is over capacity, so the amount
						// is clamped to 0 after truncating to an int.
						GameState.Player.GrantResource(refillResource, Math.Max(0, (int)refill));
					}
					break;

				case "DescribeDialogBox":
                case "NarratorLeftDialogBox":
                case "NarratorRightDialogBox":
				case "DecisionPoint":
				case "GameRuleDialogBox":
					{
						bool isSoloNarrator = false;

						if (trigger.TriggerExtraFlags != null && Array.IndexOf(trigger.TriggerExtraFlags, "soloNarrator") >= 0)
						{
							isSoloNarrator = true;
						}

						bool preventSkip = false;

						if (trigger.TriggerExtraFlags != null && Array.IndexOf(trigger.TriggerExtraFlags, "preventSkip") >= 0)
						{
							preventSkip = true;
						}

						bool leftAligned = trigger.ActionType == "NarratorLeftDialogBox";

						string buttonText = !string.IsNullOrEmpty(trigger.ActionButtonText) ? trigger.ActionButtonText : null;

						string title = !string.IsNullOrEmpty(trigger.ActionTitle) ? trigger.ActionTitle : null;

						// Created only for the first narration trigger when no popup was already
						// open; later ones reuse it. With forceImmediate, the trigger's array
						// index is passed as the queue position instead of -1.
						if(narrationPopup == null)
						{
							if (immediateQueue)
							{
								narrationPopup = ServiceLocator.UIManager.OpenPopupImmediate<QuestNarrationPopup>("QuestNarrationPopup", true, true);
							}
							else
							{
								narrationPopup = ServiceLocator.UIManager.QueuePopup<QuestNarrationPopup>("QuestNarrationPopup", true, true, forceImmediate ? i : -1);
							}
						}

						// DescribeDialogBox and GameRuleDialogBox pass decision options and timer;
						// narrator and DecisionPoint triggers use QueueIcon when ActionKey names
						// an icon and QueueHero otherwise. Only QueueIcon receives ActionQuantity,
						// and it gets no decision options.
						if (trigger.ActionType == "DescribeDialogBox")
						{
							narrationPopup.QueueDescribe(etId, trigger.ActionSpeaker, buttonText, trigger.ActionDialog, trigger.DecisionOptions, trigger.TimerDuration, preventSkip, trigger, targetIndex);
						}
						else if(trigger.ActionType == "GameRuleDialogBox")
						{
							narrationPopup.QueueBlank(etId, trigger.ActionSpeaker, buttonText, trigger.ActionDialog, trigger.DecisionOptions, trigger.TimerDuration, preventSkip, trigger, targetIndex);
						}
						else
						{
							if (!string.IsNullOrEmpty(trigger.ActionKey))
							{
								narrationPopup.QueueIcon(trigger.ActionKey, trigger.ActionQuantity, title, buttonText, trigger.ActionSpeaker, trigger.ActionDialog, isSoloNarrator, preventSkip, leftAligned, trigger, targetIndex);
							}
							else
							{
								narrationPopup.QueueHero(etId, title, buttonText, trigger.ActionSpeaker, trigger.ActionDialog, trigger.DecisionOptions, trigger.TimerDuration, isSoloNarrator, preventSkip, leftAligned, trigger, targetIndex);
							}
						}

						// Only appended entries move the insert index, so the next narration
						// trigger lands right after this one.
						if (appendedToExistingPopup)
						{
							targetIndex++;
						}
					}
					break;

                case "FadeBackgroundMusic":
                    {
                        ServiceLocator.SoundManager.RemoveBackgroundMusic();
                    }
                    break;
			    case "PlaySound":
				    {
					    ServiceLocator.SoundManager.PlayClip(trigger.ActionKey);
				    }
				    break;

				case "QuestDetailsPopup":
					{
						// Avoids queueing a second details popup when one is already next in line.
						if (!ServiceLocator.UIManager.IsQuestDetailsNext())
						{
							QuestDetailsPopup popup = ServiceLocator.UIManager.QueuePopup<QuestDetailsPopup>("QuestDetailsNew", true, true);
							popup.Init(trigger.ActionKey);
						}
					}
					break;

				case "ShowDailyBonus":
					{
						theActiveScene.MaybeDoDailyBonus();
					}
					break;

				case "ShowPopup":
					{
						Type popupType = Type.GetType(trigger.Params["PopupType"] as string);
						// Always queues FirstRecruitFreePopup; it is skipped when that type is
						// already next. ExtraData must hold an InteractionController under
						// "controller".
						if (!ServiceLocator.UIManager.IsPopupTypeNext(typeof(FirstRecruitFreePopup)))
						{
							FirstRecruitFreePopup popup = ServiceLocator.UIManager.QueuePopup<FirstRecruitFreePopup>("FirstRecruitFreePopup", true, false);

							InteractionController interactionController = ExtraData["controller"] as InteractionController;
							popup.Setup(interactionController);
							ServiceLocator.Chat.HideView();
						}
					}
					break;

				case "StartScriptedUX":
					{
						// Running the same script id again is skipped. Otherwise hooks are queued
						// and the script template's "OnScriptedUX" triggers run through this
						// manager again.
						if (ServiceLocator.UIHookManager.CurrentScriptEtID != trigger.ActionKey)
						{
							GameObject theEtGO = ServiceLocator.EntityTemplates.getEntityTemplateByName(trigger.ActionKey);
							GameLog.SessionLog("BEGIN SCRIPT: " + trigger.ActionKey);
							ServiceLocator.UIHookManager.QueueHooks(trigger.ActionKey);
							ServiceLocator.TriggerManager.HandleTrigger(theEtGO, "OnScriptedUX", null);
						}
					}
					break;

				case "FTUESelectHero":
					{
						// Uses the first recruitment fixture, so at least one must exist on the
						// map.
						List<EntityPersistentData> fixtures = GameState.Map.GetFixturesByEntityTemplateId("e_building_recruitment_01");
						GameObject recruitBuilding = theActiveScene.GetFixtureByPosition(fixtures[0].Fixture.XPos, fixtures[0].Fixture.YPos);
						theActiveScene.DeselectActiveFixture();

						GameObject godrays = ServiceLocator.ResourceCache.FetchPrefabFromDisk("Fx/UIAnims/FTUEAnims/OathstoneGodrays");
						recruitBuilding.AddChild(godrays);
						godrays.transform.localScale = Vector3.one;
						godrays.transform.localPosition = new Vector3(-7.0f, 0, -1000);

						//Add AutoDestruct
						godrays.AddComponent<ParticleSystemAutoDestruct>();

						ServiceLocator.SoundManager.PlayClip("PortalStinger");
						// The hero select popup opens one second later, after the godrays and
						// sound have started.
						MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine, 1.0f, delegate()
						{
							FTUEHeroSelectPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<FTUEHeroSelectPopup>("FtueHeroSelectNewPopup", true, true);
							popup.StartSequence();
						});
						

						GameObject outerExplosions = ServiceLocator.ResourceCache.FetchPrefabFromDisk("Fx/UIAnims/FTUEAnims/OuterExplosion");
						recruitBuilding.AddChild(outerExplosions);
						outerExplosions.transform.localScale = Vector3.one;
						outerExplosions.transform.localPosition = new Vector3(0.0f, 0f, -1000);

						//Add AutoDestruct
						outerExplosions.AddComponent<ParticleSystemAutoDestruct>();
					}
					break;

				case "ShowHUDElement":
					{
						// A key matching none of these names shows nothing.
						if (trigger.ActionKey == "BuildButton")
						{
							ServiceLocator.UIManager.TownHUD.BuildButton.gameObject.SetActive(true);
						}
						else if (trigger.ActionKey == "ShopButton")
						{
							ServiceLocator.UIManager.TownHUD.ShopButton.gameObject.SetActive(true);
						}
						else if (trigger.ActionKey == "PvpButton")
						{
							ServiceLocator.UIManager.TownHUD.PvpButton.gameObject.SetActive(true);
						}
						else if (trigger.ActionKey == "QuestButton")
						{
							ServiceLocator.UIManager.TownHUD.QuestButton.gameObject.SetActive(true);
						}
						else if (trigger.ActionKey == "HeroesButton")
						{
							ServiceLocator.UIManager.TownHUD.HeroesButton.gameObject.SetActive(true);
						}
						else if (trigger.ActionKey == "FeedbackButton")
						{
							ServiceLocator.UIManager.TownHUD.FeedbackButton.gameObject.SetActive(true);
						}
						else if (trigger.ActionKey == "PopulationUI")
						{
							ServiceLocator.UIManager.TownHUD.PopulationRoot.SetActive(true);
						}
						else if (trigger.ActionKey == "CoinsUI")
						{
							ServiceLocator.UIManager.TownHUD.CoinRootGO.SetActive(true);
						}
						else if (trigger.ActionKey == "MaterialsUI")
						{
							ServiceLocator.UIManager.TownHUD.MaterialRootGO.SetActive(true);
						}
						else if (trigger.ActionKey == "PremiumUI")
						{
							ServiceLocator.UIManager.TownHUD.PremiumRoot.SetActive(true);
						}
						else if (trigger.ActionKey == "FoodUI")
						{
							ServiceLocator.UIManager.TownHUD.FoodRootGO.SetActive(true);
						}
						else if (trigger.ActionKey == "BuilderUI")
						{
							ServiceLocator.UIManager.TownHUD.BuilderRoot.SetActive(true);
						}
						else if (trigger.ActionKey == "SettingsButton")
						{
							ServiceLocator.UIManager.TownHUD.Submenu.gameObject.SetActive(true);
						}
					}
					break;

                case "EnableAllInteractions":
                    {
                        theActiveScene.EnableAllInteractions();
                    }
                    break;

				case "StartCombat":
					{
						ServiceLocator.PvpManager.StartCombat(trigger.ActionKey);
					}
					break;
				case "CombatControl":
					{
						ServiceLocator.CombatManager.ProcessCombatControlAction(trigger);
					}
					break;
				case "RegisterForPvP":
					{
						ServiceLocator.PvpManager.RegisterForPvp();
					}
					break;

				case "LoadPVECombat":
					{
						ServiceLocator.PvpManager.LoadCombat(trigger);
					}
					break;

                default:

				    break;
			}
		}

		// A newly created popup is initialised only after every narration entry has been queued
		// into it. An existing popup was already running and is left alone.
		if (narrationPopup != null && appendedToExistingPopup == false)
		{
			narrationPopup.Init();
		}

		// Every trigger was filtered out or the array was empty, so a combat paused for this
		// script is resumed here.
		if (!hasActionTrigger && ServiceLocator.PvpManager.IsCombatRunning)
		{
			ServiceLocator.CombatManager.ResumeFromScript();
		}
	}

    //parse a TriggerData[] array for any GrantLoot triggers.  This will run through any triggers and determine if any
    //of the DecisionOptions have a GrantLoot action type within its triggers.  If one is found, a PreRollDecisionPointTransaction
    //will be queued up and processed
    public void ParseDecisionsForLootRolls(TriggerData[] triggers)
    {
        // A null or empty array means no transactions are queued.
        if (triggers == null || triggers.Length == 0)
        {
            return;
        }

        for(int i = 0; i < triggers.Length; i++)
        {
            if (triggers[i].DecisionOptions != null)
            {
                foreach (DecisionOption option in triggers[i].DecisionOptions)
                {
                    bool queuPrerroll = false;
                    // Stops at the first GrantLoot, so an option gets one transaction however many
                    // GrantLoot triggers it has. Options with null Triggers are skipped.
                    for(int j = 0; option.Triggers != null && j < option.Triggers.Length; j++)
                    {
                        if (option.Triggers[j].ActionType == "GrantLoot")
                        {
                            queuPrerroll = true;
                            break;
                        }
                    }

                    if (queuPrerroll)
                    {
                        PreRollDecisionPointTransaction aTransaction = new PreRollDecisionPointTransaction(option.ID);
                        aTransaction.queue();
                    }
                }
            }
        }
    }
    //Get all of the grants that are to be granted via TriggerData[] for use sampling the chances of getting certain items from a lootdrop or similar grant
    public Dictionary<string, double> GetGrants(TriggerData[] triggers, Dictionary<string, object> ExtraData = null)
    {
        Dictionary<string, double> grants = new Dictionary<string, double>();
        if (triggers != null)
        {
            foreach (TriggerData td in triggers)
            {
                if (td != null && td.ActionType != null)
                {
                    switch (td.ActionType)
                    {
                        case "GrantResource":
                            {
                                if (td.Requirements != null && td.Requirements.Requirements != null && td.Requirements.CheckAndMeetRequirements(ExtraData) == false)
                                {
                                    // This break leaves the switch, so a trigger with failing
                                    // requirements adds nothing.
                                    break;
                                }

                                if (!grants.ContainsKey(td.ActionKey))
                                {
                                    grants[td.ActionKey] = td.ActionQuantity;
                                }
                                else
                                {
                                    grants[td.ActionKey] += td.ActionQuantity;
                                }
                            }
                            break;
                        case "GrantCreature":
                            {
                                if (td.Requirements != null && td.Requirements.Requirements != null && td.Requirements.CheckAndMeetRequirements(ExtraData) == false)
                                {
                                    break;
                                }

                                if (!grants.ContainsKey(td.ActionKey))
                                {
                                    grants[td.ActionKey] = td.ActionQuantity;
                                }
                                else
                                {
                                    grants[td.ActionKey] += td.ActionQuantity;
                                }
                            }
                            break;
                    }
                }
            }
        }
        return grants;
    }

    //This will run through an entity's triggers via a key and run the triggers via TriggerAction()
	public void HandleTrigger(GameObject entity, string key, Dictionary<string, object> ExtraData = null)
	{
		if (entity.HasComponent<TriggerComponent>() && entity.GetComponent<TriggerComponent>().GetTriggersByKey(key) != null)
		{
			TriggerAction(entity.GetEntityTemplateId(), entity.GetComponent<TriggerComponent>().GetTriggersByKey (key), ExtraData);
		}
		else
		{
			if (ServiceLocator.PvpManager.IsCombatRunning)
			{
				ServiceLocator.CombatManager.ResumeFromScript();
			}
		}
	}
}
