/*
 * Runs an in-combat developer options popup. Setup pauses combat and the HUD timer. Once the intro
 * tween completes, one row is built per option from the option table. Every option key matches a
 * method on this class, and each method changes combat state, mostly closing afterwards. Close and
 * CleanUp resume combat and the timer and re-enable scene touches, so every exit path must go
 * through CleanUp.
 */
using System.Collections.Generic;

public class PVPSettingsPopup : PopupBehavior
{
	public UIGrid ScrollPanel;
	public UIPanel ScrollContainer;

	protected float ExitCombatSpeed = 1.0f;
	protected float ExitTimeScale = 1.0f;
	protected PvpCombatHUD CombatHUD;
	protected bool tweenComplete;
	protected PvpMapScene Scene;
	protected static int spawnCount = 0;

	public static PVPSettingsPopup Instance = null;

	public void Setup(PvpCombatHUD HUD)
	{
		CombatHUD = HUD;
		doSetup();
	}

	protected void doSetup()
	{
		// The active scene is stored only if it is a PvpMapScene. Close later calls into it to
		// re-enable touch input.
		PvpMapScene scene = ServiceLocator.SceneManager.GetActiveScene() as PvpMapScene;
	

		Scene = scene;
		ServiceLocator.CombatManager.Pause(true);
		UnityEngine.Camera hudCamera = NGUITools.FindCameraForLayer(GameConstants.HUD_LAYER);
		CombatHUD.PauseTimer();
		ScrollContainer.SetRect(ServiceLocator.UIManager.ActiveWidth/2, 50, ServiceLocator.UIManager.ActiveWidth, 500);

		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public Dictionary<string, string[]> GetDeveloperOptions()
	{
		// Each key matches a method name on this class. Element 0 is the row title and element 1
		// its description.
		var options = new Dictionary<string, string[]>();

		options ["DoWin"] = new string[] {
			"Win",
			"Beat this encounter by destroying the gate and defenders"
		};
		options ["AbilityCharge"] = new string[] {
			"Charge Abils",
			"Charge all abilities"
		};
		options ["ImmortalKombat"] = new string[] {
			"Immortal Kombat",
			"No units take any damage"
		};
		options ["SlowMo"] = new string[] {
			"Slow motion",
			"Continue this encounter at 50% speed"
		};
		options ["FastMo"] = new string[] {
			"Fast motion",
			"Continue this encounter at 2x speed"
		};
		options ["SuddenDeath"] = new string[] {
			"Sudden Death",
			"Set All Defenders to 1 HP"
		};
		options ["SuddenDOOM"] = new string[] {
			"Sudden Doom",
			"Welcome to you're DOOOM\nSet All Attackers to 1 HP"
		};

		return options;
	}

	public void AbilityCharge()
	{
		foreach (string abilName in ServiceLocator.CombatManager.CombatHUD.ActiveAbilities.Keys) {
			// The meter is set to ENERGYMax cast to int, so a fractional maximum is truncated. The
			// HUD ability is then updated to match.
			ServiceLocator.CombatManager.round.SetMeter(abilName,(int)MasterTuningComponent.Instance.ENERGYMax );
		
			ServiceLocator.CombatManager.CombatHUD.ActiveAbilities[abilName].UpdateAbility(1,(int)MasterTuningComponent.Instance.ENERGYMax );

		}
		this.Close();
		
	}

	public void ImmortalKombat()
	{
		GameConstants.IMMORTAL_KOMBAT = true;
		// Besides setting the global no-damage flag, this clears the timer's completion callback,
		// so the timer running out no longer triggers it.
		ServiceLocator.CombatManager.CombatHUD.Timer.GetComponent<TimerDisplay>().OnCompleteCallback = null;
		Close();
	}

	public void DoWin()
	{
		// Closing first resumes combat and the timer before AutoWin runs.
		Close();

		ServiceLocator.CombatManager.AutoWin();
	}

	public void SuddenDeath()
	{
		// Each active defender gets 1 HP in the round, and its health bar is set and synced to
		// match. The popup stays open.
		foreach (string heroID in ServiceLocator.CombatManager.Defense.ActiveHeroes)
		{
			ServiceLocator.CombatManager.CurrentRound.SetHealth(heroID,1);
			ServiceLocator.CombatManager.Defense.HealthBars[heroID].GetComponent<HealthBar>().CurrentValue = 1;
			ServiceLocator.CombatManager.Defense.HealthBars[heroID].GetComponent<HealthBar>().SyncValue();
		}
	}

	public void SuddenDOOM()
	{
		foreach (string heroID in ServiceLocator.CombatManager.Offense.ActiveHeroes)
		{
			ServiceLocator.CombatManager.CurrentRound.SetHealth(heroID,1);
			ServiceLocator.CombatManager.Offense.HealthBars[heroID].GetComponent<HealthBar>().CurrentValue = 1;
			ServiceLocator.CombatManager.Offense.HealthBars[heroID].GetComponent<HealthBar>().SyncValue();
		}
	}

	public void SlowMo()
	{
		// Stores the chosen speed (0.5 here, 2.0 in FastMo) in a field on the popup, then closes.
		ExitCombatSpeed = 0.5f;
		Close();
	}

	public void FastMo()
	{
		ExitCombatSpeed = 2.0f;
		Close();
	}

	public void Restart()
	{
		// Combat is resumed, exited and started again with the same template and an empty hero
		// list. CleanUp runs again inside Close.
		CleanUp();
		var templateId = ServiceLocator.PvpManager.CombatEntityTemplateId;
		var ignoredHeroIds = ServiceLocator.PvpManager.startingHeroIds;
		ServiceLocator.PvpManager.DoExitCombat(false);
		ServiceLocator.PvpManager.StartCombat(templateId, new List<string>(), null, 0,false);
		Close();
	}

	public void CleanUp()
	{
		Instance = null;
		ServiceLocator.CombatManager.Resume();
		CombatHUD.ResumeTimer();
	}

	public void OnIntroTweenComplete()
	{
		tweenComplete = true;
		RenderOptions();
	}

	protected void RenderOptions()
	{
		// Rows are built only after the intro tween, so a call made before it does nothing.
		if (!tweenComplete) {
			return;
		}

		Dictionary<string, string[]> Options = GetDeveloperOptions();
		foreach (var option in Options) {
			string key = option.Key;
			var entry = ServiceLocator.ResourceCache.FetchPrefabFromDisk("DeveloperItem");
			entry.GetComponent<DeveloperItemEntry>().
					Init(gameObject, key, option.Value[0], option.Value[1]);
			// Each row is named "Dev_" plus its key, for example "Dev_DoWin".
			entry.name = "Dev_"+key;
			ScrollPanel.gameObject.AddChild(entry);
			entry.transform.localScale = UnityEngine.Vector3.one;
		}

		ScrollPanel.Reposition();

		ServiceLocator.UIHookManager.PumpScriptedUI();
	}

	public override void Close()
	{
		// CleanUp runs before touch input is re-enabled and the base close runs.
		CleanUp();
		Scene.EnableAllTouchInteractions();
		base.Close();
	}
}
