/*
 * Runs the battle HUD. Init fills in the names, adds a first-battle overlay for new accounts, and
 * reads the combat template to decide whether the header and ability bar show. It also starts a
 * timer that finishes combat when it expires, then starts the InitAbilities coroutine, which
 * builds up to five ability buttons at the end of the frame. Init has to run first, because the
 * show flags, the map scene and the starsShown list it sets are used by the timer methods,
 * transitions, OnTouchStart and ShowStar. Quitting takes two steps: OnQuitClick reveals a confirm
 * button and listens for the next touch, and OnQuitConfirmClick ends the battle.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PvpCombatHUD : MonoBehaviour
{
    /// <summary>
    /// Limit on ability buttons; the build loop breaks as soon as this many have been added.
    /// </summary>
    public const int MAX_ABILITIES = 5;

    public GameObject HeaderRoot;
    public UILabel Timer;
    public UILabel PlayerName;
    public UILabel OpponentName;
    public GameObject AbilitiesRoot;
    public UILabel EndBattleLabel;
    public UIButton EndBattleButton;
    public UILabel EndBattleConfirmLabel;
    public UIButton EndBattleConfirmButton;
    public UILabel PauseLabel;
    public UISprite PauseSprite;
    public GameObject PauseButtonGO;
    public GameObject PVPCombatSettings;
    public Dictionary<string, CombatAbilityButton> ActiveAbilities;
    public GameObject DevSettingsButton;

    [NonSerialized]
    public OneButtonPopup RetreatPopup;

    protected PumpQueue coinPump;
    protected PumpQueue matsPump;
    /// <summary>
    /// Active scene, read by OnTouchStart to learn which HUD object a touch hit.
    /// </summary>
    protected PvpMapScene map;
    protected bool isHudShowing;
    protected bool isAbilitiesShowing;
    /// <summary>
    /// Star keys already awarded, so ShowStar counts each key once for the life of this HUD.
    /// </summary>
    protected List<string> starsShown;
    protected PumpQueue actionPump;
    /// <summary>
    /// Stays null unless Init creates the overlay; it is spared when the template hides the rest of
    /// the HUD.
    /// </summary>
    protected GameObject FTUEHud;

    public void Init()
    {
        map = ServiceLocator.SceneManager.GetActiveScene() as PvpMapScene;

        //////////////////////////////////////////////////
        // Init FTUEHud
        if (GameState.Player.AccountLevel < 2 && PlayerPrefs.GetString("ShouldPlatformAuth") != "TRUE")
        {
            // Only accounts below level 2 whose ShouldPlatformAuth pref is not "TRUE" get the
            // overlay; SyncFTUEHud destroys it once either condition changes or the platform
            // network reports authentication.
            FTUEHud = ServiceLocator.ResourceCache.FetchPrefabFromDisk("FTUEHUD");
            gameObject.AddChild(FTUEHud);
            FTUEHud.transform.localScale = Vector3.one;
            var ftuehud = FTUEHud.GetComponent<FTUEHud>();

            ftuehud.Init();
        }
        //////////////////////////////////////////////////
        PlayerName.text = GameState.Player.ScreenName;
        OpponentName.text = ServiceLocator.PvpManager.OpponentPlayer.ScreenName;
        EndBattleLabel.text = JB.Loc("end_label");
        isHudShowing = true;
        isAbilitiesShowing = true;
        starsShown = new List<string>();

        EndBattleConfirmButton.gameObject.SetActive(false);
        EndBattleConfirmLabel.text = JB.Loc("retreat_confirm_label");

        // PvP battles always offer the end button. Other encounters take CanQuit, the opponent
        // title and the HUD flags from the CombatComponent on the entity template named by
        // CombatEntityTemplateId.
        if (ServiceLocator.PvpManager.IsPvp)
        {
            EndBattleButton.gameObject.SetActive(true);
        }
        else
        {
            GameObject encounterObject = ServiceLocator.EntityTemplates.getEntityTemplateByName(ServiceLocator.PvpManager.CombatEntityTemplateId);
            CombatComponent combatObj = encounterObject.GetComponent<CombatComponent>();

            EndBattleButton.gameObject.SetActive(combatObj.CanQuit);

            OpponentName.text = JB.Loc(combatObj.Title);

            // Without ShowHud, every direct child except the ability bar and the overlay is
            // deactivated. isHudShowing stays false, so no TimerDisplay is added and the timer
            // calls and header slide-in do nothing.
            if (!combatObj.ShowHud)
            {
                isHudShowing = false;

                // hide nodes inside gameObject except the abilities node and the FTUE hud
                foreach (Transform child in this.gameObject.transform)
                {
                    if (child.gameObject != AbilitiesRoot && child.gameObject != FTUEHud)
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }

            if (!combatObj.ShowAbilities)
            {
                isAbilitiesShowing = false;
            }
        }

        // InitAbilities replaces this dictionary a frame later; until then it is empty rather than
        // null.
        ActiveAbilities = new Dictionary<string, CombatAbilityButton>();

        // The duration comes from the tuning value PVPBattleTime, and reaching zero calls
        // CombatManager.Finish.
        if (isHudShowing)
        {
            TimerDisplay td = Timer.gameObject.AddComponent<TimerDisplay>();
            td.Init(MasterTuningComponent.Instance.PVPBattleTime);
            td.OnCompleteCallback = () => ServiceLocator.CombatManager.Finish();
        }

        // The dev panel, dev settings and pause buttons follow ENABLE_DEV_PANEL only in the editor
        // or the dev environment; everywhere else they are hidden.
        if (GameConstants.isEditor || GameEnvironment.ENVIRONMENT == "dev")
        {
            PVPCombatSettings.SetActive(GameConstants.ENABLE_DEV_PANEL);
            DevSettingsButton.SetActive(GameConstants.ENABLE_DEV_PANEL);
            PauseButtonGO.SetActive(GameConstants.ENABLE_DEV_PANEL);
        }
        else
        {
            PVPCombatSettings.SetActive(false);
            DevSettingsButton.SetActive(false);
            PauseButtonGO.SetActive(false);
        }
        StartCoroutine(InitAbilities());
    }

    public void SyncFTUEHud()
    {
        // The overlay is removed once the account reaches level 2, the auth pref reads "TRUE", or
        // the platform gaming network reports authentication.
        if (GameState.Player.AccountLevel >= 2 ||
           PlayerPrefs.GetString("ShouldPlatformAuth") == "TRUE" ||
           ServiceLocator.PlatformGamingNetworkManager.IsAuthenticated())
        {
            Destroy(FTUEHud);
        }
    }

    void OnDestroy()
    {
        // Removes the touch handler OnQuitClick may have added, so EasyTouch does not call into a
        // destroyed HUD.
        EasyTouch.On_TouchStart -= OnTouchStart;
    }

    public void OnDeveloperSettingsClicked()
    {
        // The static Instance check stops repeated clicks from stacking developer popups.
        if (DeveloperPopup.Instance == null)
        {
            DeveloperPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<DeveloperPopup>("DeveloperPopup");
            DeveloperPopup.Instance = popup;
            popup.Setup(this);
        }
    }

    public void OnPVPSettingsClicked()
    {
        if (PVPSettingsPopup.Instance == null)
        {
            PVPSettingsPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<PVPSettingsPopup>("PVPSettingsPopup");
            PVPSettingsPopup.Instance = popup;
            popup.Setup(this);
        }
    }

    public void StartTimer()
    {
        // A TimerDisplay exists only if isHudShowing was true in Init, so each timer call is
        // skipped when the HUD is hidden.
        if (isHudShowing && Timer != null)
        {
            Timer.GetComponent<TimerDisplay>().StartTimer();
        }
    }

    public void PauseTimer()
    {
        if (isHudShowing && Timer != null)
        {
            Timer.GetComponent<TimerDisplay>().PauseTimer();
        }
    }

    public void ResumeTimer()
    {
        // Resuming is also held back while the combat manager is in bullet time.
        if (isHudShowing && !ServiceLocator.CombatManager.isBulletTime && Timer != null)
        {
            Timer.GetComponent<TimerDisplay>().ResumeTimer();
        }
    }

    public void StopTimer()
    {
        if (isHudShowing && Timer != null)
        {
            Timer.GetComponent<TimerDisplay>().StopTimer();
        }
    }

    public void Update()
    {
        // In the editor or dev environment the backquote key opens the developer popup, with the
        // same single-instance check as the button.
        if ((GameConstants.isEditor || GameEnvironment.ENVIRONMENT == "dev") && Input.GetKeyDown(KeyCode.BackQuote))
        {
            if (DeveloperPopup.Instance == null)
            {
                DeveloperPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<DeveloperPopup>("DeveloperPopup");
                DeveloperPopup.Instance = popup;
                popup.Setup(this);
            }
        }
    }

    public void ShowStar(string locKey)
    {
        // Only the first call for a key raises the combat manager's star count and shows the flyup
        // text; repeats do nothing.
        if (!starsShown.Contains(locKey))
        {
            ServiceLocator.CombatManager.NumStars++;
            starsShown.Add(locKey);
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc(locKey), FlyupTextBehavior.DEFAULT, "PVPFlyupText");
        }
    }

    public void OnPauseTapped()
    {
        // When running, a tap pauses combat and turns the button green with "GO"; when paused, a
        // tap resumes and turns it red with the "| |" symbol.
        if (!ServiceLocator.CombatManager.isPaused)
        {
            PauseLabel.text = "GO";
            PauseSprite.gameObject.GetComponent<UIButton>().defaultColor = Color.green;
            PauseSprite.color = Color.green;
            ServiceLocator.CombatManager.Pause(true);
        }
        else
        {
            PauseLabel.text = "| |";
            PauseSprite.gameObject.GetComponent<UIButton>().defaultColor = Color.red;
            PauseSprite.color = Color.red;
            ServiceLocator.CombatManager.Resume();
        }
    }

    public IEnumerator InitAbilities()
    {
        yield return new WaitForEndOfFrame();

        int treeIndex = 0;

        ActiveAbilities = new Dictionary<string, CombatAbilityButton>();
        // Buttons are built in the order of the offense's ability hero ids, each initialised from
        // that hero's entry.
        List<string> HeroIds = ServiceLocator.CombatManager.Offense.GetAbilityHeroIds();

        foreach (string heroId in HeroIds)
        {
            var go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("AbilityButton");
            var component = go.GetComponent<CombatAbilityButton>();

            (component.gameObject).name = "Unit" + (++treeIndex);

            AbilitiesRoot.AddChild(component.gameObject);

            // Dictionary.Add throws if two hero ids repeat, which would stop the coroutine before
            // layout.
            ActiveAbilities.Add(heroId, component);

            // set local positions
            component.gameObject.transform.localPosition = Vector3.zero;
            component.gameObject.transform.localScale = Vector3.one;

            // init
            component.Init(ServiceLocator.CombatManager.Offense.Entries[heroId]);

            // Checked after each add, so the bar holds at most five buttons, named Unit1 to Unit5.
            if (ActiveAbilities.Count >= MAX_ABILITIES)
            {
                break;
            }
        }
        treeIndex = 0;

        float w = 124f; // ability button normalized width
        float margin = 15;
        float buttonSize = w + margin;

        // Buttons are centred on the root's origin. Each slot is 124 + 15 = 139 wide. For three
        // buttons, contentSize = 139 * 3 - 15 = 402 and halfDifference = -201 + 62 = -139, which
        // puts them at x -139, 0 and 139. A single button sits at x 0.
        float contentSize = ActiveAbilities.Count == 1 ? w : buttonSize * ActiveAbilities.Count - margin;

        float halfDifference = ActiveAbilities.Count == 1 ? 0 : -contentSize / 2 + w / 2;

        // gap between each ability button
        foreach (CombatAbilityButton button in ActiveAbilities.Values)
        {
            button.gameObject.transform.setLocalX(halfDifference + buttonSize * (treeIndex++));
        }

        // The bar is built even when hidden, so ShowAbilities can later reveal the existing
        // buttons; the combo tracker is reset once the buttons exist.
        AbilitiesRoot.SetActive(isAbilitiesShowing);
        CombatAbilityComboTracker.Reset();
    }

    public void OnQuitClick()
    {
        // two states with the quit button:  on, and then on confirm to hide again.

        if (!EndBattleConfirmButton.gameObject.activeSelf)
        {
            // The first tap reveals the confirm button and subscribes to the next touch start; a
            // tap while it is showing hides it again.
            EndBattleConfirmButton.gameObject.SetActive(true);

            EasyTouch.On_TouchStart += OnTouchStart;
        }
        else
        {
            EndBattleConfirmButton.gameObject.SetActive(false);
        }
    }

    public void OnTouchStart(Gesture gesture)
    {
        // The handler unsubscribes itself at once so it runs for a single touch. It hides the
        // confirm button unless that touch landed on the confirm or end button, which leaves those
        // taps to OnQuitConfirmClick and OnQuitClick.
        EasyTouch.On_TouchStart -= OnTouchStart;

        if (base.gameObject != null && map.HudObjectTouched != EndBattleConfirmButton.gameObject && map.HudObjectTouched != EndBattleButton.gameObject)
        {
            EndBattleConfirmButton.gameObject.SetActive(false);
        }
    }

    public void OnQuitConfirmClick()
    {
        // Both buttons are disabled so a retreat is confirmed only once. The retreat is then
        // counted with attacker and defender power, combat finishes with false, and recording
        // stops with its pending video flushed.
        EndBattleConfirmButton.isEnabled = false;
        EndBattleButton.isEnabled = false;

        ServiceLocator.Stats.Count("pvp", "retreat", ServiceLocator.PvpManager.AttackerPower.ToString(), ServiceLocator.PvpManager.DefenderPower.ToString());

        ServiceLocator.CombatManager.Finish(false);
        ServiceLocator.RecordingManager.StopRecording();
        ServiceLocator.RecordingManager.FlushPendingVideo();
    }

    public void TransitionIn(TimeoutHandler callback)
    {
        // With neither header nor ability bar visible there is nothing to animate, so the callback
        // runs immediately.
        if (!isHudShowing && !isAbilitiesShowing)
        {
            callback();
        }
        else
        {
            StartCoroutine(StartTransitionIn(callback));
        }
    }

    protected IEnumerator StartTransitionIn(TimeoutHandler callback)
    {
        yield return new WaitForEndOfFrame();

        float speed = 0.5f;
        float distance = 200;

        actionPump = new PumpQueue();
        actionPump.Interval = 0;
        // The caller's callback becomes the pump's completion callback; the queue ends with a 0.5
        // s pause.
        actionPump.OnCompleteCallback = callback;

        if (isHudShowing)
        {
            // The header's UIWidget is disabled, then the header is pushed 200 units above its
            // place and moved back down linearly over 0.5 s; the ability bar does the mirror move
            // from 200 below.
            HeaderRoot.GetComponent<UIWidget>().enabled = false;
            HeaderRoot.transform.setLocalY(HeaderRoot.transform.localPosition.y + distance);
            actionPump.AddMove(HeaderRoot, HeaderRoot.transform.localPosition - new Vector3(0, distance, 0), speed, iTween.EaseType.linear);
        }

        if (isAbilitiesShowing)
        {
            AbilitiesRoot.GetComponent<UIWidget>().enabled = false;
            AbilitiesRoot.transform.setLocalY(AbilitiesRoot.transform.localPosition.y - distance);
            actionPump.AddMove(AbilitiesRoot, AbilitiesRoot.transform.localPosition + new Vector3(0, distance, 0), speed, iTween.EaseType.linear);
        }
        actionPump.AddPause(speed);
        actionPump.Start();
    }

    public void TransitionOut()
    {
        float speed = 0.5f;
        float distance = 200;

        actionPump = new PumpQueue();
        actionPump.Interval = 0;

        // Both roots slide 200 units off-screen whatever the show flags are, and after a 0.5 s
        // pause both are deactivated.
        actionPump.AddMove(HeaderRoot, HeaderRoot.transform.localPosition + new Vector3(0, distance, 0), speed, iTween.EaseType.linear);
        actionPump.AddMove(AbilitiesRoot, AbilitiesRoot.transform.localPosition + new Vector3(0, -distance, 0), speed, iTween.EaseType.linear);
        actionPump.AddPause(speed);
        actionPump.AddCallback(() =>
                               {
                                   HeaderRoot.SetActive(false);
                                   AbilitiesRoot.SetActive(false);
                               });
        actionPump.Start();
    }

    public void ShowAbilities()
    {
        // Acts only while the bar is hidden; it is reactivated 200 units low and moved up to its
        // place over 0.5 s.
        if (!isAbilitiesShowing)
        {
            isAbilitiesShowing = true;

            float speed = 0.5f;
            float distance = 200;

            AbilitiesRoot.SetActive(true);
            AbilitiesRoot.GetComponent<UIWidget>().enabled = false;

            AbilitiesRoot.transform.setLocalY(AbilitiesRoot.transform.localPosition.y - distance);
            TweenUtil.Move(AbilitiesRoot, AbilitiesRoot.transform.localPosition + new Vector3(0, distance, 0), speed, iTween.EaseType.linear);
        }
    }
}
