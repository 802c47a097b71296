/*
 * Drives one combat ability button for a combat entry. Init reads max hit points, takes the first
 * combat action of the entry's trait to learn whether it channels, and loads either a hero chiclet
 * or an icon asset. UpdateAbility is fed health and a 0-to-1 ability charge, and enables the
 * button once the charge is full, no ability is pending and OnStatusChange has set no block. A
 * click reports to CombatAbilityComboTracker, which may call ShowCombo back; its tweens then lead
 * into PlayComboEffect, FadeCombo and HideCombo. SetEnabled acts only on a change of state, so the
 * ready sound and effect play once per transition.
 */
using UnityEngine;
using System;

public class CombatAbilityButton : MonoBehaviour
{
	public GameObject BackgroundRoot;
	public GameObject IconRoot;
	public GameObject Border;
	public UIProgressBar AbilityProgressBar;
	public UIProgressBar HealthProgressBar;
	public GameObject ReadyEffect;
	public UIParticleSystem ClickEffect;
	public UILabel StatusLabel;
	public GameObject DeadOverlay;
	public GameObject ChannelEffect;
	public UIParticleSystem ComboEffect;
	public UIParticleSystem AddEnergyEffect;
	public TweenColor AddEnergyTweenColor;
	public GameObject ComboRoot;
	public GameObject[] ComboDecos;
	
	[NonSerialized] public bool IsEnabled;
	[NonSerialized] public CombatEntryComponent Entry;
	
	protected float maxHP;
	protected Color enabledColor;
	/// <summary>
	/// disabledColor is fixed, while enabledColor is captured from the border sprite in Init, so
	/// re-enabling restores the prefab's own tint.
	/// </summary>
	protected Color disabledColor = new Color(82.0f/255.0f, 149/255.0f, 154.0f/255.0f);
	protected GameObject statusLabelGO;
	protected bool hasChanneling;
	protected bool isBlocked;
	protected CombatActionComponent actionComp;
	
	public void Init( CombatEntryComponent entry )
	{
		// IsEnabled starts true so that the first SetEnabled(false), reached through UpdateAbility
		// below, takes the disable branch and actually tints the border; with it false that call
		// would do nothing.
		IsEnabled = true;
		Entry = entry;
		var stats = Entry.GetStats();
		maxHP = stats["MaxHitPoints"];
		enabledColor = Border.GetComponent<UISprite>().color;

		HideCombo();
		
		statusLabelGO = StatusLabel.gameObject;
		
		string traitTemplate = entry.GetCombatTrait();
		var combatTraitEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(traitTemplate);
		var assetComponent = combatTraitEntityTemplate.GetComponent<AssetComponent>();
		
		IconRoot.DestroyAllChildren();
		
		isBlocked = false;
		
		TraitComponent trait = combatTraitEntityTemplate.GetComponent<TraitComponent>();
		// Only the first combat action of the trait is consulted: its channeling flag decides
		// whether a click empties the ability bar, and its attribute decides whether silence
		// blocks the button.
		var rankedCombatActionEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(trait.CombatActions[0]);
		actionComp = rankedCombatActionEntityTemplate.GetComponent<CombatActionComponent>();
		hasChanneling = actionComp.HasChanneling();
		
		HealthProgressBar.foregroundWidget.color = HealthBar.OFFENSE_COLOR;
		
		// Starts at full health and empty ability, which also disables the button, then syncs both
		// bars' displayed values to these settings.
		UpdateAbility(maxHP, 0);
		HealthProgressBar.SyncDisplayValue();
		AbilityProgressBar.SyncDisplayValue();
		
		// Heroes get a chiclet built from the player's hero keyed by EntityId, scaled to 0.64 and
		// offset by one unit. Other entries load their trait icon asynchronously, so the icon and
		// its disable call arrive only when the callback runs.
		if( entry.IsHero )
		{
			GameObject chicletGo = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
			HeroChiclet chiclet = chicletGo.GetComponent<HeroChiclet>();
			chiclet.Init( GameState.Player.Heroes[entry.EntityId], false );
			
			IconRoot.AddChild(chicletGo);
			chiclet.UpdateDepth(2);
			chicletGo.transform.localPosition = new Vector3(-1,1,0);
			chicletGo.transform.localScale = new Vector3(0.64f,0.64f,1);
			
			SetEnabled(false);
		}
		else
		{
			//Start an asset load
			ServiceLocator.ResourceCache.Create(assetComponent.Icon, IconRoot, delegate( GameObject go ) {
				IconRoot.AddChild( go );
				
				//Move the icon in front of the background.

				go.GetComponent<UIWidget>().depth = 2;

				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				
				SetEnabled(false);
			});
		}
	}
	
	public void UpdateAbility(float health, float ability)
	{
		// Values strictly between the ends animate slowly at 0.01, while empty, full or
		// out-of-range values move at 0.1; for example health 50 of maxHP 100 uses 0.01, and
		// health 0 uses 0.1.
		if (ability > 0 && ability < 1) {
			AbilityProgressBar.updateSpeed = 0.01f; // Due to slow updates from the server, reduce the animation speed so as not to reduce the player's sense of power.
		} else {
			AbilityProgressBar.updateSpeed = 0.1f; // restore animation speed for instantaneous changes
		}
		if (health > 0 && health < maxHP) {
			HealthProgressBar.updateSpeed = 0.01f; // Due to slow updates from the server, reduce the animation speed so as not to reduce the player's sense of power.
		} else {
			HealthProgressBar.updateSpeed = 0.1f; // restore animation speed for instantaneous changes
		}
		// Health is shown as a fraction of maxHP, so health 75 with maxHP 300 fills a quarter of
		// the bar.
		HealthProgressBar.value = health/maxHP;
		AbilityProgressBar.value = ability;
		
		// A full charge alone is not enough: an ability of 1.0 while stunned, sleeping or silenced
		// stays disabled until OnStatusChange clears the block and a later update arrives.
		SetEnabled(ability >= 1f && !Entry.HasPendingAbility && !isBlocked); //Must wait until ability is actually played.
	}
	
	public void OnStatusChange()
	{
		// Checked in the order stun, sleep, silence, so only one label shows, and silence blocks
		// only when the action's attribute is "Magic". Clearing the block hides the label but does
		// not re-enable the button; the next UpdateAbility call does.
		if(Entry.IsStunned) {
			isBlocked = true;
			ShowStatusLabel(JB.Loc("status_stunned"));
			SetEnabled(false);
		} else if(Entry.IsSleeping) {
			isBlocked = true;
			ShowStatusLabel(JB.Loc("status_sleeping"));
			SetEnabled(false);
		} else if(Entry.IsSilenced && actionComp.CombatAttribute == "Magic") {
			isBlocked = true;
			ShowStatusLabel(JB.Loc("status_silenced"));
			SetEnabled(false);
		} else {
			isBlocked = false;
			HideStatusLabel();
		}
	}
	
	public void SetEnabled( bool enabled )
	{
		// only do stuff if something is changing
		if( enabled && !IsEnabled )
		{
			// Enabling recolours every background sprite, restores the border tint and its tween,
			// and plays the ready sound and effect; disabling only changes the border and leaves
			// the background sprites as they are.
			IsEnabled = true;
			GetComponent<UIButtonScale>().enabled = true;
			UISprite[] sprites = BackgroundRoot.GetComponentsInChildren<UISprite>();
			for(int i = 0; i < sprites.Length; i++)
			{
				sprites[i].DoColor();
			}
			Border.GetComponent<UISprite>().color = enabledColor;
			Border.GetComponent<TweenColor>().enabled = enabled;
			ServiceLocator.SoundManager.PlayClip("GM_ability_ready_for_use_01");
			ReadyEffect.SetActive(true);
		}
		else if( !enabled && IsEnabled )
		{
			IsEnabled = false;
			GetComponent<UIButtonScale>().enabled = false;
			Border.GetComponent<UISprite>().color = disabledColor;
			Border.GetComponent<TweenColor>().enabled = enabled;
			ReadyEffect.SetActive(false);
		}
	}
	
	/// <summary>
	/// Forces the button ready whatever its charge, and recolours the background and hides the dead
	/// overlay even when SetEnabled saw no change.
	/// </summary>
	public void Activate()
	{
		SetEnabled(true);
		GetComponent<UIButtonScale>().enabled = true;
		UISprite[] sprites = BackgroundRoot.GetComponentsInChildren<UISprite>();
		for(int i = 0; i < sprites.Length; i++)
		{
			sprites[i].DoColor();
		}
		DeadOverlay.SetActive(false);
	}
	
	/// <summary>
	/// Counterpart of Activate: disables the button, greys every background sprite and shows the
	/// dead overlay.
	/// </summary>
	public void Deactivate()
	{
		SetEnabled(false);
		GetComponent<UIButtonScale>().enabled = false;
		UISprite[] sprites = BackgroundRoot.GetComponentsInChildren<UISprite>();
		for(int i = 0; i < sprites.Length; i++)
		{
			sprites[i].Grayscale();
		}
		DeadOverlay.SetActive(true);
	}
	
	public void OnAbilityClick()
	{
		// Fires only if enabled, no ability is pending, combat is active, and combat is either
		// unpaused or the button has spotlight clicks.
		if(IsEnabled && !Entry.HasPendingAbility && (!ServiceLocator.CombatManager.isPaused || GetComponent<UIButton>().GetSpotlightClicks() > 0) && ServiceLocator.CombatManager.isActive)
		{
			CombatAbilityComboTracker.OnAbilityFired(this);

			// Channeling abilities keep their bar; all others drop it to zero at the fast speed.
			if (!hasChanneling) {
				AbilityProgressBar.updateSpeed = 0.1f;
				AbilityProgressBar.value = 0;
			}
			
			ReadyEffect.SetActive(false);
			ClickEffect.gameObject.SetActive(true);
			ClickEffect.Play();
			
			ServiceLocator.SoundManager.PlayClip("GM_ability_use_01");
			
			// Entries with a hero AI routine fire through its UseAbility state, others fire
			// directly; the button then stays disabled until UpdateAbility sees a full charge
			// again.
			if(Entry.gameObject.HasComponent<CombatHeroAIRoutine>()) {
				Entry.gameObject.GetComponent<CombatHeroAIRoutine>().SetState(BaseAIRoutine.AIState.UseAbility);
			} else {
				Entry.FireAbility();
			}
			
			SetEnabled(false);
		}
	}
	
	public void ShowStatusLabel(string text)
	{
		StatusLabel.text = text;
		// Uses the label object cached in Init and only calls SetActive when the visibility
		// actually changes.
		if(!statusLabelGO.activeSelf) {
			StatusLabel.gameObject.SetActive(true);
		}
	}
	
	public void HideStatusLabel()
	{
		if(statusLabelGO.activeSelf) {
			StatusLabel.gameObject.SetActive(false);
		}
	}
	
	public void PlayChannelEffect() {
		ChannelEffect.SetActive(true);
		AbilityProgressBar.foregroundWidget.color = Color.white;
	}
	
	public void StopChannelEffect() {
		ChannelEffect.SetActive(false);
		AbilityProgressBar.foregroundWidget.color = HealthBar.ABILITY_COLOR;
	}
	
	/// <summary>
	/// step comes from the tracker and is at least 2. For step 3 the camera shakes by 30 for 0.25
	/// seconds, the entry gets the step-3 combo bonus, and only ComboDecos[1] stays active.
	/// </summary>
	public void ShowCombo(int step) {
		MapScene scene = (ServiceLocator.SceneManager.GetActiveScene() as MapScene);
		
		scene.ShakeCamera(10 * step, 0.25f);
		
		Entry.ComboMod = MasterTuningComponent.Instance.GetComboBonus(step);
		
		for (int i = 0; i < ComboDecos.Length; i++) {
			ComboDecos[i].SetActive(i == step - 2);
		}
		
		ComboRoot.SetActive(true);
		
		TweenScale tscale = ComboRoot.GetComponent<TweenScale>();
		tscale.ResetToBeginning();
		tscale.Play();
		
		TweenAlpha tween = ComboRoot.GetComponent<TweenAlpha>();
		tween.duration = tscale.duration;
		// A previous FadeCombo leaves the alpha tween reversed, so Toggle turns it forward again;
		// its duration matches the scale tween so the fade-in ends with the pop.
		if (tween.direction == AnimationOrTween.Direction.Reverse) {
			tween.Toggle();
		}
		tween.SetOnFinished(FadeCombo);
		tween.ResetToBeginning();
		tween.Play();
		
		TweenRotation trot = ComboRoot.GetComponent<TweenRotation>();
		trot.SetOnFinished(PlayComboEffect);
		trot.ResetToBeginning();
		trot.Play();
	}
	
	public void FadeCombo() {
		TweenAlpha tween = ComboRoot.GetComponent<TweenAlpha>();
		// The fade-out uses the rest of the combo chain window after the fade-in, less 0.15; for
		// example a chain time of 2.0 and a fade-in of 0.5 give 1.35 seconds.
		tween.duration = MasterTuningComponent.Instance.ComboChainTime - tween.duration - 0.15f;
		tween.SetOnFinished(HideCombo);
		tween.PlayReverse();
	}
	
	public void PlayComboEffect() {
		ComboEffect.gameObject.SetActive(true);
		ComboEffect.Play();
	}
	
	public void HideCombo() {
		ComboRoot.SetActive(false);
	}
	
	public void PlayAddEnergyEffect(TimeoutHandler callback) {
		// If the colour tween is already running, the callback fires at once with no effect.
		// Otherwise the finish handler clears itself before playing in reverse, so the reverse run
		// does not trigger it again.
		if (!AddEnergyTweenColor.enabled) {
			AddEnergyTweenColor.SetOnFinished(delegate{
				AddEnergyTweenColor.onFinished.Clear();
				AddEnergyTweenColor.PlayReverse();
				AddEnergyEffect.gameObject.SetActive(true);
				AddEnergyEffect.Play();
				
				callback();
			});
			
			AddEnergyTweenColor.Play();
		} else {
			callback();
		}
	}
}
