/*
 * Builds a developer popup that lists debug actions in three tabs (general, combat and another
 * option set) and carries out the chosen action. A Setup overload stores the town or combat HUD
 * and reports the popup ready. OnIntroTweenComplete then unlocks RenderOptions and shows the
 * general tab. Each tab's options dictionary is turned into a row of DeveloperItemEntry buttons,
 * and every key in those dictionaries matches a public method name on this class. Most actions
 * change local state for instant feedback and queue an admin transaction, or open another popup
 * and close this one. Close undoes the town HUD change and clears the static Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeveloperPopup : PopupBehavior
{    
    /// <summary>
    /// Grid that holds one DeveloperItem row per option; RenderOptions empties and refills it on
    /// every tab switch.
    /// </summary>
    public UIGrid ScrollPanel;
    public UIPanel ScrollContainer;	//This is the panel on which to position the entities based on Y
    
    /// <summary>
    /// Set by the TownHUD overload of Setup. When it is non-null, Close shows the bottom HUD again
    /// and DoGrant resyncs it.
    /// </summary>
    protected TownHUD HUD;
    /// <summary>
    /// Set by the PvpCombatHUD overload of Setup. LTO prefers it over HUD when deciding which HUD
    /// to pass on.
    /// </summary>
    protected PvpCombatHUD CombatHUD;

    /// <summary>
    /// Gate for RenderOptions: tabs render nothing until OnIntroTweenComplete has set this to true.
    /// </summary>
    protected bool tweenComplete = false;
    /// <summary>
    /// Static, so it survives closing and reopening the popup; SpawnUnit uses it both to name rigs
    /// and to place each new rig after the last.
    /// </summary>
    protected static int spawnCount = 0;

    public static DeveloperPopup Instance = null;

    /// <summary>
    /// The town variant hides the bottom HUD while the popup is open; Close shows it again through
    /// the stored HUD reference.
    /// </summary>
    public void Setup(TownHUD HUD)
    {
        this.HUD = HUD;
        HUD.HideBottomHUD();
        doSetup();
    }

    /// <summary>
    /// The combat variant leaves the HUD alone, so HUD stays null and Close has nothing to restore.
    /// </summary>
    public void Setup(PvpCombatHUD HUD)
    {
        this.CombatHUD = HUD;
        doSetup();
    }

    /// <summary>
    /// Shared tail of both Setup overloads. It sizes the scroll panel from the UI manager's active
    /// width, then tells the UI manager the popup is ready.
    /// </summary>
    protected void doSetup()
    {
        Camera camera = NGUITools.FindCameraForLayer(GameConstants.HUD_LAYER);
        // Arguments are x, y, width, height: the rect is centred at half the active width, spans
        // the full width and is 500 units tall.
        ScrollContainer.SetRect(ServiceLocator.UIManager.ActiveWidth / 2, 50, ServiceLocator.UIManager.ActiveWidth, 500);
        ServiceLocator.UIManager.OnPopupReady(this);
    }

    /// <summary>
    /// Keys are method names on this class; each value holds the button label at index 0 and the
    /// description at index 1, which RenderOptions passes to each row in that order.
    /// </summary>
    public Dictionary<string, string[]> GetGeneralOptions()
    {
        Dictionary<string, string[]> options = new Dictionary<string, string[]>();
        options["RestartApp"] = new string[] { "Restart App", "This simply restarts the app" };
        options["SaveAccount"] = new string[] { "Save Account", "Saves this account under a particular user name" };
        options["AssumeIdentity"] = new string[] { "Assume Identity", "Become another player" };
        options["ResetAccount"] = new string[] { "RESET ACCOUNT", "This will forget your account and restart the game from the FTUE" };
        options["LTO"] = new string[] { "Offers", "Show a menu of available offers" };
        options["TimeTracker"] = new string[] { "Time Tracker", "Shows time tracking info" };
        options["ClearCache"] = new string[] { "Clear Cache", "Clears the local disk cache" };

        // The extra account-altering entries are only listed when running in the editor or when
        // the environment string is "dev".
        if (GameConstants.isEditor || GameEnvironment.ENVIRONMENT == "dev")
        {
            options["ShowGPGSLB"] = new string[] { "Show Platform Leaderboard", "Show Platform Leaderboard" };
            options["ShowCheevos"] = new string[] { "Show Cheevos", "Shows platform achievements" };
            options["ResetCheevos"] = new string[] { "Reset Cheevos", "Only works on dev" };
            options["Narrative"] = new string[] { "Test Narrative", "Plays a test narrative" };
            options["ClearLTOState"] = new string[] { "Clear LTO State", "Clear all state tracking associated with LTOs" };
            options["InboxClear"] = new string[] { "Clear Inbox", "Clears the players inbox" };
            options["HarvestReady"] = new string[] { "Harvest Ready", "Makes all your harvest buildings ready to harvest" };
            options["ClearRepeatQuestCoolDowns"] = new string[] { "Clear Quest CDs", "Sets all RepeatQuests' cool downs to 0" };
            options["DemiGod"] = new string[] { "DemiGod", "Adds a bunch of stuff to this account" };
            options["ClearDebris"] = new string[] { "Clear Debris", "Clears all debris on the gameboard" };
            options["Regrow"] = new string[] { "Regrow", "Simulate a day's worth of regrowth" };
            options["GrantResources"] = new string[] { "Add Resources", "Add a variety of resources to your account" };
            options["AddDiamonds"] = new string[] { "+10000 Diamonds", "Add 10000 Diamonds to your account" };
            options["AddXP"] = new string[] { "+1000 XP", "Add 1000 XP to your account" };
            options["ZeroMe"] = new string[] { "Zero Me", "Zeroes out your coins and materials" };
            options["AddTrophies"] = new string[] { "+100 Trophies", "Adds 100 Trophies" };
            options["RemoveTrophies"] = new string[] { "-100 Trophies", "Removes 100 Trophies" };
            options["ResetDailyCounters"] = new string[] { "Reset Daily Counters", "Resets all daily counters (used by the shop in particular)" };
        }

        return options;
    }

    /// <summary>
    /// Battle is listed only for players registered for PVP; the other entries start fixed test
    /// combats or the PVP account save.
    /// </summary>
    public Dictionary<string, string[]> GetCombatOptions()
    {
        Dictionary<string, string[]> options = new Dictionary<string, string[]>();
        options["SavePVPAccount"] = new string[] { "Save PVP Account", "Saves this account under a particular user name with modifications for pvp" };
        if (GameState.Player.HasRegisteredForPVP)
        {
            options["Battle"] = new string[] { "Battle", "This allows you to battle a specific player" };
        }
        options["TestAbility"] = new string[] { "Test Ability", "Runs a hero ability test" };
        options["LargeBattle3"] = new string[] { "15 VS 15", "5f 5r 5m VS 5f 5r 5m" };
        options["SmallBattle"] = new string[] { "3 VS 3", "f m r VS f m r" };
        options["MediumBattle"] = new string[] { "5 VS 5", "2 f 2 r 1m VS 3f 1r 1m" };
        options["LargeBattle"] = new string[] { "10 VS 10", "10f VS 5r 5m" };
        options["LargeBattle2"] = new string[] { "10 VS 10", "3f 4r 3m VS 3f 4r 3m" };
        return options;
    }


    public void SimulateLoss()
    {
        AdminSimulateLossTransaction xact = new AdminSimulateLossTransaction();
        xact.queue();
    }

    /// <summary>
    /// Options for the third tab; like the other builders, every key here names a public method of
    /// this class.
    /// </summary>
    public Dictionary<string, string[]> GetMcGOptions()
    {
        Dictionary<string, string[]> options = new Dictionary<string, string[]>();
        options["LNSchedule"] = new string[] { "LNSchedule", "LNSchedule" };

        options["SendChat"] = new string[] { "Send Chat", "Send a test message to global" };
        options["ReceiveChat"] = new string[] { "Receive Chat", "Receive Messages" };
        options["Panic"] = new string[] { "Panic", "Force a panic" };
        options["BattleTest"] = new string[] { "Battle Test", "Do a battle test" };
        options["InboxResource"] = new string[] { "InboxResource", "Inbox some gems" };
        options["TestFlyup"] = new string[] { "Test Flyup", "Test the hero flyup" };
        options["ReconnectChat"] = new string[] { "Reconnect chat", "Restart the chat client" };
        options["CreateGuild"] = new string[] { "Create Guild", "Create a new guild" };
        options["InboxHero"] = new string[] { "Inbox Hero", "Send a message containing a level 10 bard to this players inbox" };
        options["GetGuildRecommendations"] = new string[] {"Recommend Guilds", "Get recommended guilds"};
        options["LeaveGuild"] = new string[] {"Leave Guild", "Leave your current guild"};
        options["ClearSentGuildInvites"] = new string[] {"Clear Sent Requests", "Flush sent requests"};
        return options;
    }

    public void ReconnectChat()
    {
        ServiceLocator.Chat.Reconnect();
        Close();
    }

    public void SendChat()
    {
        GameState.Player.Guild.BroadcastUpdate();
    }

    public void ReceiveChat()
    {
        AdminTestChatReceiveMessage tx = new AdminTestChatReceiveMessage();
        tx.queue();
    }

    /// <summary>
    /// Looks up a fixed screen name on the server; OnXactReturned receives the result through
    /// SuccessCallback and decides what to open.
    /// </summary>
    public void BattleTest()
    {
        string name = "SampleTesterDev04";
        AdminFindScreenNameTransaction tx = new AdminFindScreenNameTransaction(name) { SuccessCallback = OnXactReturned };
        tx.queue();
    }

    /// <summary>
    /// If the user was found, it plays a sound and builds a PvpBattleResult whose AttackerId is the
    /// found user id. It then queues the army selection popup with that result and closes this
    /// popup. Otherwise it shows an error flyup naming the searched screen name and stays open.
    /// </summary>
    public void OnXactReturned(BaseTransaction baseXact)
    {
        AdminFindScreenNameTransaction tx = baseXact as AdminFindScreenNameTransaction;
        if (tx.Found)
        {
            ServiceLocator.SoundManager.PlayClip("HB Title_Up_Bonus Stinger v1");

            PvpBattleResult result = new PvpBattleResult();
            result.AttackerId = tx.UserId;
            AttackPopup popup = ServiceLocator.UIManager.QueuePopup<AttackPopup>("PVPChooseArmyPopupNew", true, true, -1);
            popup.Setup(result, null, null, null);
            Close();
        }
        else
        {
            ServiceLocator.UIManager.ShowFlyupText("Couldn't find a user with screen name " + tx.ScreenName, FlyupTextBehavior.ERROR);
        }
    }

    public void Regrow()
    {
        AdminRegrowTransaction xact = new AdminRegrowTransaction();
        xact.queue();
    }

    public void ForceSync()
    {
        AdminForceSyncTransaction xact = new AdminForceSyncTransaction();
        xact.queue();
    }

    public void GetGuildRecommendations()
    {
        var xact = new ROGuildGetRecommendations();
        xact.queue();
    }

    /// <summary>
    /// Opens the offers popup with the combat HUD if this popup was set up from combat, otherwise
    /// with the town HUD, then closes itself.
    /// </summary>
    public void LTO()
    {
        DeveloperLTOPopup popup = ServiceLocator.UIManager.QueuePopup<DeveloperLTOPopup>("DeveloperLTOPopup", true, false, -1);
        if(this.CombatHUD != null)
        {
            popup.Setup(CombatHUD);
        }
        else
        {
            popup.Setup(HUD);
        }
        Close();
    }

    public void CreateGuild()
    {
        string name = "Tester's Awesome Guild 2";
        string icon = "Chevron";
        string iconColor = "002EB8";
        string background = "";
        string banner = "33FF66";
        string missionDescription = "Obviously the best of guilds";
        string visibility = "Open";
        int minTrophies = 100;
        // All guild fields are fixed test values; the transaction takes them in this order, with
        // background last.
        CreateGuildTransaction xact = new CreateGuildTransaction(name, icon, iconColor, banner, missionDescription, visibility, minTrophies, background);
        xact.queue();
    }

    public void LeaveGuild()
    {
        LeaveGuildTransaction xact = new LeaveGuildTransaction();
        xact.queue();
    }

    public void ClearSentGuildInvites()
    {
        AdminClearSentGuildInvitesTransaction xact = new AdminClearSentGuildInvitesTransaction();
        xact.queue();
    }


    public void CurrencyExchange()
    {
        string resource = "e_resource_food";
        int amount = 10;
        ServiceLocator.UIManager.ExchangeCurrency(resource, amount, this, "DoNothing");
        Close();
    }

    public void Panic()
    {
        ServiceLocator.MainGame.Panic("Panick!!");
    }

    public void ShowGPGSLB()
    {
        PlayGameServices.showLeaderboard("YOUR_LEADERBOARD_ID");
    }

    public void SyncDefense()
    {
        ServiceLocator.PvpManager.SyncDefense(true, false);
        Close();
    }

    /// <summary>
    /// Makes the named offer template's LimitedTimeOfferComponent the current offer directly,
    /// without any transaction.
    /// </summary>
    public void ForceLTO()
    {
        string ltoName = "e_lto_rogue_pack";
        GameObject lto = ServiceLocator.EntityTemplates.getEntityTemplateByName(ltoName);
        ServiceLocator.LtoManager.CurrentOffer = lto.GetComponent<LimitedTimeOfferComponent>();
    }

    public void InboxHero()
    {
        AdminInboxHeroMessageTransaction tx = new AdminInboxHeroMessageTransaction();
        tx.queue();
        Close();
    }

    public void InboxEvent()
    {
        AdminInboxEventMessageTransaction tx = new AdminInboxEventMessageTransaction();
        tx.queue();
        Close();
    }

    /// <summary>
    /// Flips the on-demand flag and shows its new value, so each call alternates between True and
    /// False.
    /// </summary>
    public void LNScheduling()
    {
        ServiceLocator.LocalNotifManager.UseOnDemand = !ServiceLocator.LocalNotifManager.UseOnDemand;
        ServiceLocator.UIManager.ShowFlyupText("LN ON DEMAND: "+ServiceLocator.LocalNotifManager.UseOnDemand.ToString(),FlyupTextBehavior.DEFAULT);		
    }

    public void LNSchedule()
    {
        ServiceLocator.LocalNotifManager.ReallyScheduleAllNotifs();
    }

    public void InboxResource()
    {
        AdminInboxResourceMessageTransaction tx = new AdminInboxResourceMessageTransaction();
        tx.queue();
        Close();
    }

    public void InboxFill()
    {
        AdminInboxFillTransaction tx = new AdminInboxFillTransaction();
        tx.queue();
        Close();
    }

    public void InboxClear()
    {
        AdminInboxClearTransaction tx = new AdminInboxClearTransaction();
        tx.queue();
        Close();
    }

    /// <summary>
    /// Updates the local copy first so the board reflects the change at once, then queues the admin
    /// transaction for the server.
    /// </summary>
    public void HarvestReady()
    {
        foreach (KeyValuePair<string, EntityPersistentData> kvp in GameState.Map.Fixtures)
        {
            // Only fixtures that carry harvest data and whose template has a HarvestComponent get
            // their LastHarvestTime set to 0; all others are left as they are.
            if (kvp.Value.Harvest != null)
            {
                HarvestComponent fixtureHarvest = ServiceLocator.EntityTemplates.getEntityTemplateByName(kvp.Value.EntityTemplateId).GetComponent<HarvestComponent>();
                if (fixtureHarvest != null)
                {
                    kvp.Value.Harvest.LastHarvestTime = 0;
                }
            }
        }
        AdminHarvestReadyTransaction xact = new AdminHarvestReadyTransaction();
        xact.queue();
        Close();
    }

    /// <summary>
    /// Finds every player counter named "&lt;quest&gt;_completetime" whose quest is a repeat quest,
    /// and sets it to 0 locally. It then asks the server to do the same.
    /// </summary>
    public void ClearRepeatQuestCoolDowns()
    {
        // Keys are gathered first and changed in a second loop so the counters dictionary is not
        // modified while it is being enumerated.
        List<string> deadCounters = new List<string>();
        foreach (KeyValuePair<string, double> kvp in GameState.Player.Counters)
        {
            if (kvp.Key.Contains("_completetime"))
            {
                // Removes the suffix to recover the quest name, e.g. "daily_hunt_completetime"
                // minus its 13 suffix characters gives "daily_hunt".
                string questName = kvp.Key.Substring(0, kvp.Key.Length - "_completetime".Length);
                if (ServiceLocator.QuestManager.IsQuestRepeat(questName))
                {
                    deadCounters.Add(kvp.Key);
                }
            }
        }
        foreach (string deadCounter in deadCounters)
        {
            GameState.Player.SetCounterValue(deadCounter, 0);
        }
        ClearRepeatQuestCoolDownsTransaction xact = new ClearRepeatQuestCoolDownsTransaction();
        xact.queue();
        Close();
    }

    /// <summary>
    /// Closes first, then records a fixed ticket value for a fixed raffle id.
    /// </summary>
    public void Raffle()
    {
        Close();

        string raffleId = "sample_test";
        int ticketValue = 3;

        ServiceLocator.Raffle.RecordRaffleTicket(raffleId, ticketValue);
    }

    /// <summary>
    /// Looks up the test narrative template and fires its OnScriptedUX trigger so the scripted
    /// sequence plays.
    /// </summary>
    public void Narrative()
    {
        Close();
        string ltoName = "e_uxscript_test_narrative";
        GameObject epa = ServiceLocator.EntityTemplates.getEntityTemplateByName(ltoName);
        ServiceLocator.TriggerManager.HandleTrigger(epa, "OnScriptedUX");
    }

    /// <summary>
    /// The four account and opponent actions below share FindOpponentPopup and differ only in the
    /// mode constant passed to Setup.
    /// </summary>
    public void SaveAccount()
    {
        FindOpponentPopup popup = ServiceLocator.UIManager.QueuePopup<FindOpponentPopup>("PVPFindOpponentPopup", true, false, -1);
        popup.Setup(FindOpponentPopup.SAVE_BLOB_MODE);
        Close();
    }

    public void SavePVPAccount()
    {
        FindOpponentPopup popup = ServiceLocator.UIManager.QueuePopup<FindOpponentPopup>("PVPFindOpponentPopup", true, false, -1);
        popup.Setup(FindOpponentPopup.SAVE_PVP_BLOB_MODE);
        Close();
    }

    public void AssumeIdentity()
    {
        FindOpponentPopup popup = ServiceLocator.UIManager.QueuePopup<FindOpponentPopup>("PVPFindOpponentPopup", true, false, -1);
        popup.Setup(FindOpponentPopup.ASSUME_IDENTITY_MODE);
        Close();
    }

    public void Battle()
    {
        FindOpponentPopup popup = ServiceLocator.UIManager.QueuePopup<FindOpponentPopup>("PVPFindOpponentPopup", true, false, -1);
        popup.Setup(FindOpponentPopup.FIND_OPPONENT_MODE);
        Close();
    }

    public void ReportInventory()
    {
        ServiceLocator.InventoryReportingManager.Report();
    }

    /// <summary>
    /// Zeroes each resource by granting the negative of its current value, e.g. 250 coins gives a
    /// grant of -250, leaving 0. The town HUD is resynced before the server transaction is queued.
    /// </summary>
    public void ZeroMe()
    {
        GameState.Player.GrantResource("e_resource_coin", -1 * GameState.Player.GetResourceValue("e_resource_coin"));
        GameState.Player.GrantResource("e_resource_upgradematerials", -1 * GameState.Player.GetResourceValue("e_resource_upgradematerials"));
        GameState.Player.GrantResource("e_resource_food", -1 * GameState.Player.GetResourceValue("e_resource_food"));
        MapScene.SyncTownHUD();

        AdminZeroMeTransaction tx = new AdminZeroMeTransaction();
        tx.queue();
    }

    public void ShowCheevos()
    {
        PlayGameServices.showAchievements();
        Close();
    }

    public void ResetCheevos()
    {
        ServiceLocator.PlatformGamingNetworkManager.ResetAchievements();
    }

    public void TestPopup()
    {
        TestPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<TestPopup>("TestPopup", true, false);
        popup.Setup();
        Close();
    }

    public void TimeTracker()
    {
        LoadTimesPopup load = ServiceLocator.UIManager.OpenPopupImmediate<LoadTimesPopup>("LoadTimesPopup", true, false);
        load.Setup();
        Close();
    }

    /// <summary>
    /// Recursively deletes the downloaded assets folder under persistentDataPath. FAST_CACHE_SIZE
    /// is reset and the popup closes only if the delete succeeds; any exception is logged as a
    /// warning and the popup stays open.
    /// </summary>
    public void ClearCache()
    {
        try
        {
            System.IO.Directory.Delete(Application.persistentDataPath + "/assets", true);
            GameConstants.FAST_CACHE_SIZE = 0;
            Close();
        }
        catch (System.Exception ex)
        {
            GameLog.warn("Could not clear cache: " + ex.Message);
        }
    }

    public void ClearDebris()
    {
        AdminClearAllDebrisTransaction xact = new AdminClearAllDebrisTransaction();
        xact.queue();
    }

    public void ClearLTOState()
    {
        AdminClearLTOStateTransaction xact = new AdminClearLTOStateTransaction();
        xact.queue();
    }

    public void DemiGod()
    {
        AdminDemiGodMe dg = new AdminDemiGodMe();
        dg.queue();
    }

    /// <summary>
    /// Selects combat version 2 and clears the current script id before starting the small test
    /// combat with no extra entries.
    /// </summary>
    public void NewCombat()
    {
        ServiceLocator.UIHookManager.currentScriptEtID = string.Empty;
        ServiceLocator.CombatManager.CombatVersion = 2;
        ServiceLocator.PvpManager.StartCombat("e_combat_test_small_new",new List<string>(),null,0);
    }

    /// <summary>
    /// Flags the combat manager for an ability test before starting the ability test combat, so
    /// that combat runs in test mode.
    /// </summary>
    public void TestAbility()
    {
        ServiceLocator.UIHookManager.currentScriptEtID = string.Empty;
        ServiceLocator.CombatManager.IsAbilityTest = true;
        ServiceLocator.PvpManager.StartCombat("e_combat_test_ability",new List<string>(),null,0);
    }


    /// <summary>
    /// The trait-mode setters below each set either the hero or the creature trait mode and confirm
    /// the choice with a flyup.
    /// </summary>
    public void HeroAuto()
    {
        ServiceLocator.CombatManager.HeroTraitMode = CombatManager.TraitMode.Auto;
        ServiceLocator.UIManager.ShowFlyupText("Hero Traits: AUTO",FlyupTextBehavior.DEFAULT);
    }

    public void HeroButton()
    {
        ServiceLocator.CombatManager.HeroTraitMode = CombatManager.TraitMode.Button;
        ServiceLocator.UIManager.ShowFlyupText("Hero Traits: BUTTON",FlyupTextBehavior.DEFAULT);
    }

    public void HeroTap()
    {
        ServiceLocator.CombatManager.HeroTraitMode = CombatManager.TraitMode.Tap;
        ServiceLocator.UIManager.ShowFlyupText("Hero Traits: TAP",FlyupTextBehavior.DEFAULT);
    }

    public void HeroQueue()
    {
        ServiceLocator.CombatManager.HeroTraitMode = CombatManager.TraitMode.Queue;
        ServiceLocator.UIManager.ShowFlyupText("Hero Traits: QUEUE", FlyupTextBehavior.DEFAULT);
    }

    public void CreatureAuto()
    {
        ServiceLocator.CombatManager.CreatureTraitMode = CombatManager.TraitMode.Auto;
        ServiceLocator.UIManager.ShowFlyupText("Critter Traits: AUTO",FlyupTextBehavior.DEFAULT);
    }

    public void CreatureButton()
    {
        ServiceLocator.CombatManager.CreatureTraitMode = CombatManager.TraitMode.Button;
        ServiceLocator.UIManager.ShowFlyupText("Critter Traits: BUTTON",FlyupTextBehavior.DEFAULT);
    }

    public void CreatureTap()
    {
        ServiceLocator.CombatManager.CreatureTraitMode = CombatManager.TraitMode.Tap;
        ServiceLocator.UIManager.ShowFlyupText("Critter Traits: TAP",FlyupTextBehavior.DEFAULT);
    }

    /// <summary>
    /// Each test battle sets the LeaderMax counter to 5 and clears the current script id before
    /// starting its own combat template.
    /// </summary>
    public void SmallBattle()
    {
        GameState.Player.Counters["LeaderMax"] = 5;
        ServiceLocator.UIHookManager.currentScriptEtID = string.Empty;
        ServiceLocator.PvpManager.StartCombat("e_combat_test_small",new List<string>(),null,0);
    }

    public void MediumBattle()
    {
        GameState.Player.Counters["LeaderMax"] = 5;
        ServiceLocator.UIHookManager.currentScriptEtID = string.Empty;
        ServiceLocator.PvpManager.StartCombat("e_combat_test_medium",new List<string>(),null,0);
    }

    public void LargeBattle()
    {
        GameState.Player.Counters["LeaderMax"] = 5;
        ServiceLocator.UIHookManager.currentScriptEtID = string.Empty;
        ServiceLocator.PvpManager.StartCombat("e_combat_test_large",new List<string>(),null,0);
    }
 
    public void LargeBattle2()
    {
        GameState.Player.Counters["LeaderMax"] = 5;
        ServiceLocator.UIHookManager.currentScriptEtID = string.Empty;
        ServiceLocator.PvpManager.StartCombat("e_combat_test_large_02",new List<string>(),null,0);
    }

    public void LargeBattle3()
    {
        GameState.Player.Counters["LeaderMax"] = 5;
        ServiceLocator.UIHookManager.currentScriptEtID = string.Empty;
        ServiceLocator.PvpManager.StartCombat("e_combat_test_large_03",new List<string>(),null,0);
    }

    public void SlowDown()
    {
        Application.targetFrameRate = 2;
        Time.timeScale = 0.1f;
        QualitySettings.vSyncCount = 15;
    }

    /// <summary>
    /// Sets the three recruit and processing counters to 1 locally, then queues the server-side
    /// reset of free rushes.
    /// </summary>
    public void ResetFreeRush()
    {
        int value = 1;
        GameState.Player.SetCounterValue("RecruitStarted", value);
        GameState.Player.SetCounterValue("RecruitFinished", value);
        GameState.Player.SetCounterValue("ProcessingFinished", value);

        var xact = new AdminResetFreeRushesTransaction();
        xact.queue();
    }

    /// <summary>
    /// Works on a copy of the keys, because assigning into DailyCounters while enumerating its own
    /// Keys would invalidate the enumerator.
    /// </summary>
    public void ResetDailyCounters()
    {
        List<string> list = new List<string>(GameState.Player.DailyCounters.Keys);
        foreach (string key in list)
        {
            GameState.Player.DailyCounters[key] = 0;
        }

        list = new List<string>(GameState.Player.Tickers.Keys);
        foreach(string key in list)
        {
            GameState.Player.DailyCounters.Remove(key);
        }

        var xact = new AdminResetDailyCountersTransaction();
        xact.queue();
    }

    /// <summary>
    /// Spawns five character rigs per call into the map scene's fixture container, laid out along
    /// diagonal rows of ten. Positions continue from the static spawnCount, so repeated calls keep
    /// adding new rigs rather than stacking them.
    /// </summary>
    public void SpawnUnit()
    {

        for (int i = 0; i < 5; i++)
        {

            ServiceLocator.SoundManager.PlayClip("GM_UI_Collect_Mine_01");

            AssetComponent asset = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_hero_assassin_male").GetComponent<AssetComponent>();
            JuiceboxCharacterController bob = JuiceboxCharacterController.LoadCharacter(asset);
            GameObject rigGo = bob.gameObject;

            MapScene scene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
            rigGo.name = "Test Rig #" + spawnCount;
            rigGo.transform.position = Vector3.zero;
            rigGo.transform.localScale = new Vector3(0.6f, 0.6f, 1);
            // The rig is reparented under the fixture container, so the localPosition set below is
            // relative to that container rather than to the world.
            rigGo.transform.parent = scene.FixtureContainer.transform;

            float toX = 3390;
            float toY = 2103;

            // Integer division already floors here. Example for spawnCount 0: rowsScrolled 0 and
            // thisRow 1, giving (3441, 2071). For spawnCount 10: rowsScrolled 1 and thisRow 1,
            // giving (3390, 2039).
            float rowsScrolled = Mathf.Floor((spawnCount + 1) / 10);
            float thisRow = (spawnCount + 1) % 10;
            toX = toX - rowsScrolled * 51;
            toY = toY - rowsScrolled * 32;

            // Each step along a row moves +51 in x and -32 in y. Each new row moves the row start
            // by -51 and -32. Z drops by 10 per spawn so later rigs sit at a different depth.
            rigGo.transform.localPosition = new Vector3(toX+thisRow*51, toY-thisRow*32,-2000 - 10 * spawnCount);

            CreatureRigComponent crc = rigGo.AddComponent<CreatureRigComponent>();
            // Incremented before the flyup, so the message shows the running total including this
            // rig.
            spawnCount++;

            ServiceLocator.UIManager.ShowFlyupText("Spawned " + spawnCount + " Total Characters", new Color(0.85882354f, 0.9607843f, 0.972549f));

            crc.EntityTemplateId = "e_hero_story_firstmagician";
            // The callback runs once the rig has finished initialising with the Idle_1 animation;
            // it then plays the default animation and fades the rig in over 0.25 seconds.
            crc.Init("Idle_1",delegate() {
                crc.PlayDefaultAnimation();
                crc.FadeIn(0.25f);
            });
        }
    }

    /// <summary>
    /// The backquote key closes the popup on any frame while it is open.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            Close();
        }
    }

    /// <summary>
    /// Expected to be called when the intro tween ends. Setting the flag before OpenGeneralTab
    /// matters, because RenderOptions returns early while it is false.
    /// </summary>
    public void OnIntroTweenComplete()
    {
        this.tweenComplete = true;
        this.OpenGeneralTab();
    }

    public void AddXP()
    {
        DoGrant("e_resource_accountxp", 1000);
    }

    /// <summary>
    /// Trophy, diamond and XP buttons all go through DoGrant; RemoveTrophies reuses it with a
    /// negative amount of -100.
    /// </summary>
    public void AddTrophies ()
    {
        ServiceLocator.SoundManager.PlayClip("GM_UI_Collect_Coins_02");
        DoGrant("e_resource_pvp_trophy", 100);
    }

    public void RemoveTrophies()
    {
        ServiceLocator.SoundManager.PlayClip("GM_UI_Collect_Coins_02");
        DoGrant("e_resource_pvp_trophy", -100);
    }

    public void AddDiamonds()
    {
        ServiceLocator.SoundManager.PlayClip("GM_UI_Collect_Coins_02");
        DoGrant("e_resource_premium", 10000);
    }

    /// <summary>
    /// Applies the grant locally through the rewards service, resyncs the town HUD when one is set,
    /// then queues the same resource and amount to the server. Source and SourceId label the grant
    /// as coming from this panel.
    /// </summary>
    public void DoGrant(string resource, int amount)
    {
        Grant grant = new Grant();
        grant.GrantType = "ResourceGrant";
        grant.EntityTemplateId = resource;
        grant.Value = amount;
        grant.Source = "admin";
        grant.SourceId = "DevPanel";

        ServiceLocator.Rewards.DoGrant(grant);
        if(HUD != null)
        {
            HUD.SyncHUD();
        }
        AdminGrantResourceTransaction xact = new AdminGrantResourceTransaction(resource, amount);
        xact.queue();
    }

    /// <summary>
    /// Grants each of the three resources an amount equal to the player's current capacity value
    /// for it, cast to int.
    /// </summary>
    public void GrantResources()
    {
        GameLog.warn("Adding resources");
        ServiceLocator.SoundManager.PlayClip("GM_UI_Collect_Coins_02");
        DoGrant("e_resource_coin", (int)GameState.Player.GetResourceValue("e_resource_coin_capacity"));
        DoGrant("e_resource_food", (int)GameState.Player.GetResourceValue("e_resource_food_capacity"));
        DoGrant("e_resource_upgradematerials", (int)GameState.Player.GetResourceValue("e_resource_upgradematerials_capacity"));
    }

    /// <summary>
    /// Closes this popup before opening the confirmation. The actual reset is left to MainGame,
    /// which is passed with the name OnResetConfirmed as the confirm target.
    /// </summary>
    public void ResetAccount()
    {
        GameLog.warn("Player requested account reset");
        this.Close();
        string title = "Reset Account?";
        string description = "[FF0000]Are you sure you want to reset your account?";
        OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true, false);
        popup.Setup(title, description, "YEP", ServiceLocator.MainGame, "OnResetConfirmed", false);
    }
    
    public void RateApp()
    {
        Close();
        ServiceLocator.AppReview.PromptAppReview();
    }

    public void TestFlyup()
    {
        string text = "test";
        string resource = "e_hero_bard_female";
        ServiceLocator.UIManager.ShowFlyupTextForResource(text, new Color(1, 1, 1), resource);
    }

    /// <summary>
    /// Closes first, then opens the daily bonus popup filled with the current bonus list from the
    /// manager.
    /// </summary>
    public void DailyBonus()
    {
        this.Close();
        List<DailyBonusElement> elements = ServiceLocator.DailyBonusManager.GetDailyBonuses();
        DailyBonusPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<DailyBonusPopup>("DailyBonusPopup", true, true);
        popup.Setup(elements);
    }
    
    public void RestartApp()
    {
        ServiceLocator.MainGame.Restart();
    }

    public void WebViewDemo()
    {
    }
    
    /// <summary>
    /// Does nothing until the intro tween has completed. It then destroys the existing rows, adds
    /// one DeveloperItem per option and repositions the grid.
    /// </summary>
    protected void RenderOptions(Dictionary<string, string[]> opts)
    {
        if(!this.tweenComplete) { return; }

        // DestroyImmediate removes the old rows within this frame, so the Reposition at the end
        // lays out only the new rows.
        foreach (Transform t in this.ScrollPanel.GetChildList())
        {
            this.ScrollPanel.RemoveChild(t);
            DestroyImmediate(t.gameObject);
        }

        foreach (var pair in opts)
        {
            string thisKey = pair.Key;
            GameObject choiceButton = ServiceLocator.ResourceCache.FetchPrefabFromDisk("DeveloperItem");

            // Each row gets this popup's GameObject, the option key, the label and the
            // description.
            choiceButton.GetComponent<DeveloperItemEntry>().Init(this.gameObject, thisKey, pair.Value[0], pair.Value[1]);
            choiceButton.name = "Dev_" + thisKey;
            this.ScrollPanel.gameObject.AddChild(choiceButton);
            choiceButton.transform.localScale = Vector3.one;
        }

        // Reposition runs once after all rows are added, so the grid lays them out in a single
        // pass.
        this.ScrollPanel.Reposition();
    }
    
    public void OpenGeneralTab()
    {
        this.RenderOptions(GetGeneralOptions());

    }

    public void OpenCombatTab()
    {
        this.RenderOptions(GetCombatOptions());
    }

    public void OpenMcGTab()
    {
        this.RenderOptions(GetMcGOptions());
    }

    /// <summary>
    /// Restores the bottom HUD hidden by the town Setup and clears the static Instance before the
    /// base class closes the popup.
    /// </summary>
    public override void Close()
    {
        if (HUD != null)
        {
            HUD.ShowBottomHUD();
        }

        Instance = null;

        base.Close();
    }
}
