/*
 * Builds combat actions from config data and runs them during a fight. CombatActionComponent holds
 * an action's tile range and its named events, each created by CombatEvent.Create from a list. At
 * run time a CombatEventAction step passes its guards, applies any delay, picks an anchor object
 * and position, then switches on Type to play effects or resolve combat. The "CombatResolution"
 * and "CheckRequirements" steps branch into the OnSuccess or OnFail sequence, looked up by name on
 * the same component. CombatSequenceParams carries the sender, trait and proc through the chain,
 * and IsCritical is derived from the proc.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A combat action of a trait or hero (its sequences are built from the classes below): its
/// order among a trait's actions, the attribute it uses, whether it is the hero's ability, its
/// tile range, how long it keeps its user busy, and its named event sequences ("OnActivate" runs
/// when the action is used).
/// </summary>
public class CombatActionComponent : BaseComponent
{
	public const string EVENT_ACTIVATE = "OnActivate";

	/// <summary>
	/// The 1..1 defaults stay in force when config has no "Targeting" entry or leaves out either
	/// bound.
	/// </summary>
	public class TargetingData
	{
		public int RangeMin = 1;
		public int RangeMax = 1;
	}

	public int Priority;
	public string CombatAttribute;
	public bool IsAbility;
	public float Duration = 1f;
	public TargetingData Targeting = new TargetingData();
	public Dictionary<string, CombatEvent> Events = new Dictionary<string, CombatEvent>();

	/// <summary>
	/// "Targeting" and "Events" are both optional, and a value that isn't a dictionary becomes null
	/// through `as` and is skipped. Each event value is cast straight to List&lt;object&gt;, so any
	/// other shape throws InvalidCastException. A key already in Events is replaced rather than
	/// duplicated. The base initializer runs after these fields are filled.
	/// </summary>
	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		Dictionary<string, object> targeting = componentData.ContainsKey("Targeting") ? componentData["Targeting"] as Dictionary<string, object> : null;
		if (targeting != null)
		{
			this.Targeting.RangeMin = targeting.SafeGetInt("RangeMin", 1);
			this.Targeting.RangeMax = targeting.SafeGetInt("RangeMax", 1);
		}
		Dictionary<string, object> events = componentData.ContainsKey("Events") ? componentData["Events"] as Dictionary<string, object> : null;
		if (events != null)
		{
			foreach (KeyValuePair<string, object> evt in events)
			{
				this.Events[evt.Key] = CombatEvent.Create((List<object>)evt.Value);
			}
		}
		base.InitializeComponent(entityName, componentData);
	}

	public CombatEvent GetCombatEventByName(string name)
	{
		// The null check matters because Dictionary.ContainsKey throws on a null key. Both a null
		// name and an unknown name return null, which callers treat as "nothing to run".
		return name != null && this.Events.ContainsKey(name) ? this.Events[name] : null;
	}

	/// <summary>
	/// Scans every event, not only OnActivate, and returns true as soon as any step adds the
	/// "Channel" status effect. An empty Events dictionary gives false.
	/// </summary>
	public bool HasChanneling()
	{
		foreach (CombatEvent evt in this.Events.Values)
		{
			foreach (CombatEventAction action in evt.Actions)
			{
				if (action.Effect == "AddStatusEffect" && action.Key == "Channel")
				{
					return true;
				}
			}
		}
		return false;
	}
}

[System.Serializable]
public class CombatEventAction 
{
	public string ResolveOn;
	public string Path,ImpactPath,Slot,Position,Offset,Parent,RGBA,EaseType;
	public float Arc,Speed;
	public bool CanRotate;
	public List<AnimationSequenceAction> Animations;
	public bool Splash;
	public string Pattern,Origin;
	public int Width,Height,MaxTargets;
	public string Team;
	public string SortBy,SortDir;
	public List<string> IncludeTags,ExcludeTags;
	public string Effect;
	public float Duration,Delay;
	public int Ticks;
	public float Scale;
	public float DurationScale;
	public bool CanDodge,CanStack;
	public string TargetAttribute;
	
	public RequirementSet Requirements;
	public string OnSuccess,OnFail,OnImpact,OnTick,OnComplete,OnDamage,OnBlock;
	public string Type,Key;
	public string Proc;
	public float Value;
	
	static Dictionary<string, int> lk;
	
	/// <summary>
	/// "Type" is the only required key: indexing throws KeyNotFoundException without it. Notable
	/// defaults are Proc "All", EaseType "linear", Speed 2500, MaxTargets 1, Team "Opponent",
	/// SortDir "Ascending", Scale and DurationScale 1, and CanRotate and CanDodge true.
	/// </summary>
	public void Initialize(Dictionary<string, object> data)
	{
		Type = data["Type"].ToString();
		Effect = data.SafeGetString("Effect");
		Path = data.SafeGetString("Path");
		ImpactPath = data.SafeGetString("ImpactPath");
		Proc = data.SafeGetString("Proc","All");
		Slot = data.SafeGetString("Slot");
		Key = data.SafeGetString("Key");
		RGBA = data.SafeGetString("RGBA");
		Position = data.SafeGetString("Position");
		Offset = data.SafeGetString("Offset");
		EaseType = data.SafeGetString("EaseType","linear");
		Parent = data.SafeGetString("Parent");
		Arc = (float)data.SafeGetDouble("Arc");
		Speed = (float)data.SafeGetDouble("Speed",2500);
		CanRotate = data.SafeGetBool("CanRotate",true);
		// Each entry must be a dictionary, or the cast throws. Animations stays null when the key
		// is absent.
		if (data.ContainsKey("Animations")) {
			Animations = new List<AnimationSequenceAction>();
			List<object> animations = (List<object>)data["Animations"];
			foreach (object o in animations) 
			{
				AnimationSequenceAction sequenceAction = new AnimationSequenceAction();
				sequenceAction.Initialize((Dictionary<string, object>)o);
				Animations.Add(sequenceAction);
			}
		}
		Splash = data.SafeGetBool("Splash");
		Pattern = data.SafeGetString("Pattern");
		Origin = data.SafeGetString("Origin");
		ResolveOn = data.SafeGetString("ResolveOn");
		Width = data.SafeGetInt("Width");
		Height = data.SafeGetInt("Height");
		MaxTargets = data.SafeGetInt("MaxTargets",1);
		Team = data.SafeGetString("Team","Opponent");
		SortBy = data.SafeGetString("SortBy");
		SortDir = data.SafeGetString("SortDir","Ascending");
		// The tag lists are always created, even when empty, so CheckTargetTags receives non-null
		// lists. Animations and Requirements, by contrast, stay null when absent.
		IncludeTags = new List<string>();
		if (data.ContainsKey("IncludeTags")) {
			List<object> includeTags = (List<object>)data["IncludeTags"];
			foreach (object o in includeTags) {
				IncludeTags.Add(o.ToString());
			}
		}
		ExcludeTags = new List<string>();
		if (data.ContainsKey("ExcludeTags")) {
			List<object> excludeTags = (List<object>)data["ExcludeTags"];
			foreach (object o in excludeTags) {
				ExcludeTags.Add(o.ToString());
			}
		}
		if (data.ContainsKey("Requirements")) {
			Requirements = new RequirementSet();
			Requirements.RequirementName = "Requirements";
			Requirements.Initialize((List<object>)data["Requirements"]);
		}
		
		Duration = (float)data.SafeGetDouble("Duration");
		Ticks = data.SafeGetInt("Ticks");
		Scale = (float)data.SafeGetDouble("Scale",1);
		DurationScale = (float)data.SafeGetDouble("DurationScale",1);
		TargetAttribute = data.SafeGetString("TargetAttribute");
		Value = (float)data.SafeGetDouble("Value");
		Delay = (float)data.SafeGetDouble("Delay");
		CanDodge = data.SafeGetBool("CanDodge",true);
		CanStack = data.SafeGetBool("CanStack");
		OnSuccess = data.SafeGetString("OnSuccess");
		OnFail = data.SafeGetString("OnFail");
		OnImpact = data.SafeGetString("OnImpact");
		OnTick = data.SafeGetString("OnTick");
		OnComplete = data.SafeGetString("OnComplete");
		OnDamage = data.SafeGetString("OnDamage");
		OnBlock = data.SafeGetString("OnBlock");
	}
	
	/// <summary>
	/// Steps run in a fixed order: the guards, then the optional delay, then choosing the anchor
	/// object (Origin, then Parent), then the position (layer depth, then Offset), then resolving
	/// Key, and finally the Type switch. A Type with no matching case does nothing.
	/// </summary>
	public void RunAction(CombatActionComponent actionComp, CombatEntryComponent selfEntry, CombatEntryComponent actionEntry, CombatSequenceParams combatParams, bool delayed=false)
	{
		if (!ServiceLocator.PvpManager.IsCombatRunning || !ServiceLocator.CombatManager.isActive) return;
		// With Proc "Critical", for example, the step runs only when combatParams.Proc is also
		// "Critical". "All" skips this check.
		if (Proc != "All" && combatParams.Proc != Proc) return;
		if (!actionEntry.CheckTargetTags(IncludeTags,ExcludeTags)) return;
		
		// Runs a dummy 0→1 iTween on selfEntry, named by Sender, for Delay seconds. Its completion
		// calls back into RunAction with delayed=true, so the delay isn't applied a second time.
		// The guards are checked again then, so a fight that ended during the wait stops the step.
		if (!delayed && Delay > 0) {
			// this is basically an iTween delay (which doesn't exist yet)
			TimeoutHandler callback = () => RunAction(actionComp,selfEntry,actionEntry,combatParams,true);
			iTween.ValueTo(selfEntry.gameObject, iTween.Hash("name",combatParams.Sender,"from",0f,"to",1f,"time",Delay,"onupdate","blankUpdate","onupdatetarget",ServiceLocator.MainGame.gameObject,"oncompletetarget",selfEntry.gameObject,"oncomplete","RunDelayedAction","oncompleteparams",callback));
			return;
		}
		
		PvpMapScene scene = ServiceLocator.SceneManager.GetActiveScene() as PvpMapScene;
		GameObject obj = actionEntry.gameObject;
		GameObject parentObject = obj;
		
		RigComponent rig = obj.GetComponent<RigComponent>();
		GameObject effectObject = null;
		string effectKey = null;
		ParticleSystem[] particles = null;
		
		// Without an Origin, the anchor is the target entry. "Projectile" falls back to the target
		// when no projectile is current.
		if (Origin == "Self") {
			parentObject = selfEntry.gameObject;
		} else if (Origin == "Target") {
			parentObject = actionEntry.gameObject;
		} else if (Origin == "Projectile") {
			if (Projectile.current != null) {
				parentObject = Projectile.current.gameObject;
			} else {
				parentObject = actionEntry.gameObject;
			}
		}
		
		// Parent is a path to a child transform under the chosen anchor, searched with
		// Transform.Find.
		if (!String.IsNullOrEmpty(Parent)) {
			parentObject = parentObject.transform.Find(Parent).gameObject;
		}
		
		Vector3 pos = parentObject.transform.position;
		
		// Types containing "Local" (PlayLocalFX, PlayLocalSound, StopLocalSound) start from the
		// target's EffectsPos. When the caster is on the top layer and the target isn't, the
		// anchor's depth is converted to top-layer depth and then taken into the anchor's local
		// space. Fixtures get z -10 instead. Other types drawn by a top-layer caster take the
		// caster's z.
		if (Type.Contains("Local")) {
			pos = actionEntry.EffectsPos;
			if (selfEntry.isTopLayer && !actionEntry.isTopLayer) {
				Vector3 foo = parentObject.transform.position;
				foo.z = scene.ConvertToTopLayerDepth(foo.z);
				Vector3 bar = parentObject.transform.InverseTransformPoint(foo);
				pos.z = bar.z;
			} else if (actionEntry.IsFixture) {
				pos.z = -10;
			}
		} else if (selfEntry.isTopLayer) {
			pos.z = selfEntry.gameObject.transform.position.z;
		}
		
		// The offset is added after the depth fixes, so its z component stacks on top of them.
		Vector3 offset = !String.IsNullOrEmpty(Offset) ? Util.ParseVector3FromConfig(Offset) : Vector3.zero;
		pos += offset;
		
		// "Self" and "Target" name objects directly. Any other key builds an id scoped to caster
		// and action: EntityId "h12", template "Fireball" and Key "Aura" give "h12-Fireball-Aura".
		// Later Move, StopFX or DestroyFX steps use that id to find the effect stored on
		// actionEntry.
		if (Key == "Self") {
			effectObject = selfEntry.gameObject;
		} else if (Key == "Target") {
			effectObject = actionEntry.gameObject;
		} else if (!String.IsNullOrEmpty(Key)) {
			effectKey = selfEntry.EntityId + "-" + actionComp.GetEntityTemplateId() + "-" + Key;
		}
		
		switch (Type)
		{
			case "FireProjectile":
				Vector3 projPos = Vector3.zero;
				if (String.IsNullOrEmpty(Parent)) {
					// if parent isn't specified, assume we use target as the projectile starting position
					projPos = actionEntry.EffectsPos;
				}
				Projectile singleProj = selfEntry.FireProjectile(parentObject,Path,Slot,projPos,Speed,CanRotate,Arc);
				// The impact effect is placed at the projectile's position when it hits, not where
				// it was fired from. It is added before the OnImpact delegate, so it plays first.
				if (!String.IsNullOrEmpty(ImpactPath)) {
					singleProj.OnImpactCallback += () => {
						ServiceLocator.CombatManager.PlayGlobalFx(ImpactPath,singleProj.transform.position);
					};
				}
				singleProj.OnImpactCallback += CreateDelegateForProjectile(OnImpact,actionComp,selfEntry,actionEntry);
				break;
			case "FireProjectileCluster":
				// Fire a projectile at each visible enemy target
				if (!selfEntry.isFiringProjectileCluster) {
					// if the skill fires more than one projectile cluster during a single activation,
					// then we assume all of the projectiles are hitting the same set of targets in this group
					selfEntry.FireProjectileCluster((int)Value,parentObject,Path,ImpactPath,Slot,CanRotate,Arc);
				}
				// The callback is added on every run, even when no new cluster fires, so later
				// cluster steps in one activation each attach their OnImpact sequence to the same
				// group.
				selfEntry.AddProjectileCallback(CreateDelegateForProjectile(OnImpact,actionComp,selfEntry,actionEntry));
				break;
			case "Move":
				// A stored effect found under effectKey takes the place of effectObject. Entries
				// being moved get QueueBreakFormation set. With a Slot, the destination keeps the
				// moved object's own z, so it moves only in the plane.
				if (!String.IsNullOrEmpty(effectKey) && actionEntry.VisualEffects.ContainsKey(effectKey)) {
					effectObject = actionEntry.VisualEffects[effectKey];
				}
				if (effectObject != null) {
					if (effectObject.HasComponent<CombatEntryComponent>()) {
						effectObject.GetComponent<CombatEntryComponent>().QueueBreakFormation = true;
					}
					if (!String.IsNullOrEmpty(Slot)) {
						if (Origin == "Self") {
							pos = selfEntry.GetSlotWorldPosition(Slot);
						} else if (Origin == "Target") {
							pos = actionEntry.GetSlotWorldPosition(Slot);
						}
						pos += offset;
						pos.z = effectObject.transform.position.z;
					}
					iTween.MoveTo(effectObject, iTween.Hash("name",selfEntry.EntityId,"time",Duration,"position",pos,"easetype",EaseType));
				}
				break;
			case "Rotate":
				// Value is used as the z rotation in degrees, and Duration as the tween time.
				iTween.RotateTo(parentObject, iTween.Hash("name",selfEntry.EntityId,"rotation",new Vector3(0,0,Value),"time",Duration));
				break;
			case "PlayTweens":
				// Passing true includes inactive children, so tweens on disabled objects still
				// reset and play.
				UITweener[] tweens = parentObject.GetComponentsInChildren<UITweener>(true);
				foreach (UITweener t in tweens)
				{
					t.ResetToBeginning();
					t.Play();
				}
				break;
			case "PlayParticles":
				particles = parentObject.GetComponentsInChildren<ParticleSystem>(true);
				foreach (ParticleSystem p in particles)
				{
					p.gameObject.SetActive(true);
					p.Play();
				}
				break;
			case "PlayLocalFX":
				// The effect is mirrored when the target isn't facing right. It is stored under
				// effectKey only when Key named an effect rather than "Self" or "Target".
				effectObject = ServiceLocator.CombatManager.PlayLocalFx(parentObject,Path,pos,true,!actionEntry.IsFacingRight);
				if (effectKey != null) {
					actionEntry.AddVisualEffect(effectKey,effectObject);
				}
				// track the effect the bone its parented too - if the bone rotates, the effect should too
				if (!String.IsNullOrEmpty(Slot) && parentObject.HasComponent<PririvanCharacterController>()) {
					PririvanCharacterControllerChild childTracker = effectObject.AddComponent<PririvanCharacterControllerChild>();
					childTracker.BoneID = Slot;
					childTracker.OnlyTrackPosition = !CanRotate;
				}
				// Scale multiplies each particle startSize: 0.5 halves it, and 1 skips the loop.
				if (Scale != 1) {
					particles = effectObject.GetComponentsInChildren<ParticleSystem>(true);
					foreach (ParticleSystem p in particles) {
						p.startSize *= Scale;
					}
				}
				break;
			case "PlayLocalSound":
				// The sound plays at the anchor's audio position, not at the computed pos.
				ServiceLocator.CombatManager.PlayLocalSound(parentObject,Path,parentObject.GetAudioPosition());
				break;
			case "StopLocalSound":
				ServiceLocator.CombatManager.StopLocalSound(parentObject,Path,pos);
				break;
			case "PlayGlobalFX":
				// A Slot replaces pos completely, which drops the Offset and depth adjustments.
				if (!String.IsNullOrEmpty(Slot)) {
					pos = actionEntry.GetSlotWorldPosition(Slot);
				}
				effectObject = ServiceLocator.CombatManager.PlayGlobalFx(Path,pos);
				if (effectKey != null) {
					actionEntry.AddVisualEffect(effectKey,effectObject);
				}
				if (Scale != 1) {
					particles = effectObject.GetComponentsInChildren<ParticleSystem>(true);
					foreach (ParticleSystem p in particles) {
						p.startSize *= Scale;
					}
				}
				break;
			case "StopFX":
				// StopFX and DestroyFX both remove by effectKey, which is null when Key is empty,
				// "Self" or "Target". DestroyFX passes false as the extra argument.
				actionEntry.RemoveVisualEffect(effectKey);
				break;
			case "DestroyFX":
				actionEntry.RemoveVisualEffect(effectKey,false);
				break;
			case "PulseColor":
				// Sets the silhouette colour, then splits Duration in two. With Duration 1, the
				// pulse rises 0→1 over 0.5 s, then falls 1→0 from 0.5 s to 1.0 s because of the
				// half-duration delay.
				if (rig != null && !String.IsNullOrEmpty(RGBA)) {
					rig.SkeletonController.SilhouetteColor = Util.ParseColorFromConfig(RGBA);
					iTween.ValueTo(rig.gameObject,iTween.Hash("from",0f,"to",1f,"time",Duration/2,"onupdate","UpdatePulseColor"));
					iTween.ValueTo(rig.gameObject,iTween.Hash("from",1f,"to",0f,"time",Duration/2,"delay",Duration/2,"onupdate","UpdatePulseColor"));
				}
				break;
			case "PlayAnimation":
				if (rig != null && !String.IsNullOrEmpty(Key)) {
					rig.PlayAnimationWithSpineName(Key,false,true,true);
				}
				break;
			case "PlayAnimationSequence":
				if (rig != null && Animations != null) {
					// The rig receives a new list rather than the configured Animations list
					// itself.
					rig.PlayAnimationSequence(new List<AnimationSequenceAction>(Animations));
				}
				break;
			case "SetAnimationSpeed":
				if (rig != null) {
					// Speed is reused as the animation speed here, so a config without Speed gets
					// the 2500 default.
					rig.BulletTime(Speed,0.2f);
				}
				break;
			case "FadeOut":
				// Without a rig, the fallback fades obj, the target entry's object, not the
				// anchor.
				if (rig != null) {
					rig.FadeOut(Duration);
				} else {
					TweenUtil.FadeOut(obj,Duration,0);
				}
				break;
			case "FadeIn":
				if (rig != null) {
					rig.FadeIn(Duration);
				} else {
					TweenUtil.FadeIn(obj,Duration,0);
				}
				break;
			case "PlayDefaultAnimation":
				// Like the other rig steps this one is skipped when the rig is missing.
				if (rig != null) {
					rig.PlayDefaultAnimation();
				}
				break;
			case "StartBulletTime":
				// Only caster entries on the offense team start or end bullet time.
				if (selfEntry.Team.IsOffense) {
					ServiceLocator.CombatManager.StartBulletTime(selfEntry);
				}
				break;
			case "EndBulletTime":
				if (selfEntry.Team.IsOffense) {
					ServiceLocator.CombatManager.EndBulletTime(selfEntry);
				}
				break;
			case "ShakeCamera":
				// Value is passed as the shake amount and Duration as its length.
				scene.ShakeCamera(Value,Duration);
				break;
			case "CheckRequirements":
				// The requirement parameters describe the target entry, not the caster.
				Dictionary<string, object> reqParams = new Dictionary<string, object>();
				reqParams["HeroData"] = actionEntry.Data;
				reqParams["HeroID"] = actionEntry.EntityId;
				reqParams["Entry"] = actionEntry;
				
				if (Requirements.CheckRequirements(reqParams)) {
					CombatEvent eventOnSuccess = actionComp.GetCombatEventByName(OnSuccess);
					if (eventOnSuccess != null) {
						eventOnSuccess.RunSequence(actionComp,selfEntry,actionEntry,combatParams);
					}
				} else {
					CombatEvent eventOnFail = actionComp.GetCombatEventByName(OnFail);
					if (eventOnFail != null) {
						eventOnFail.RunSequence(actionComp,selfEntry,actionEntry,combatParams);
					}
				}
				break;
			case "CombatResolution":
				// On success the OnSuccess sequence runs first, then the target's health bar
				// refreshes. The caster's bar also refreshes when it differs from the target, for
				// example after life steal.
				if (ResolveCombatAction(actionComp,selfEntry,actionEntry,combatParams)) {
					CombatEvent sequence = actionComp.GetCombatEventByName(OnSuccess);
					if (sequence != null) {
						sequence.RunSequence(actionComp,selfEntry,actionEntry,combatParams);
					}
					ServiceLocator.CombatManager.UpdateIndividualHealth(actionEntry.EntityId,actionEntry.HealthBar.gameObject,combatParams.IsCritical);
					if (actionEntry != selfEntry) {
						ServiceLocator.CombatManager.UpdateIndividualHealth(selfEntry.EntityId,selfEntry.HealthBar.gameObject,combatParams.IsCritical);
					}
				}  else {
					CombatEvent sequence = actionComp.GetCombatEventByName(OnFail);
					if (sequence != null) {
						sequence.RunSequence(actionComp,selfEntry,actionEntry,combatParams);
					}
				}
				break;
		}
	}
	
	/// <summary>
	/// Sender and Trait are captured when the delegate is made. Proc is left null, so IsCritical is
	/// false and steps with a Proc other than "All" are skipped. The event itself is looked up by
	/// id at impact time.
	/// </summary>
	public TimeoutHandler CreateDelegateForProjectile(string combatEventId, CombatActionComponent actionComp, CombatEntryComponent selfEntry, CombatEntryComponent actionEntry) 
	{
		CombatSequenceParams combatParams = new CombatSequenceParams();
		combatParams.Sender = selfEntry.ProjectileSenderId;
		combatParams.Trait = selfEntry.CurrentTrait;
		
		return () => {
			CombatEvent evt = actionComp.GetCombatEventByName(combatEventId);
			if (evt != null) {
				evt.RunSequence(actionComp,selfEntry,actionEntry,combatParams);
			}
		};
	}
	
	/// <summary>
	/// effectValue is Value when non-zero, else the caster's trait value. The result feeds the
	/// success or fail branch of "CombatResolution". Any Effect not listed here returns false.
	/// </summary>
	public bool ResolveCombatAction(CombatActionComponent actionComp, CombatEntryComponent selfEntry, CombatEntryComponent targetEntry, CombatSequenceParams combatParams)
	{
		Dictionary<string, float> selfStats = selfEntry.GetStats();
		float effectValue = Value != 0 ? Value : selfEntry.GetTraitValue(combatParams.Trait);
		MasterTuningComponent tuning = MasterTuningComponent.Instance;
		
		if (Effect == "Damage" || Effect == "TraitDamage") 
		{
			Dictionary<string, float> targetStats = targetEntry.GetStats();
			
			if (CanDodge) {
				// Dodge chance is Dodge / DODGEMod. With Dodge 50 and DODGEMod 200, doubleDodge is
				// 0.75, so any roll above 0.75 (25%) dodges.
				float doubleDodge = 1f - (targetStats["Dodge"] / (float)tuning.DODGEMod);
				float dodgeRoll = UnityEngine.Random.Range(0f,1f);
				if (dodgeRoll > doubleDodge) {
					targetEntry.OnDodge();
					return false;
				}
			}
			
			if (actionComp.CombatAttribute == "Magic" && targetEntry.IsImmuneToMagic) {
				targetEntry.StatusEffects["MagicImmunity"].OnBlock();
				return false;
			}
			
			float attackDamage = 0;
			float armorDecimal = 0;
			float critDecimal = 1;
			
			if (combatParams.IsCritical) {
				critDecimal = (float)tuning.CRITICALMultiplier;
			}
			
			if (TargetAttribute == "PhysicalAttack") {
				if (Effect == "TraitDamage") {
					attackDamage = effectValue;
				} else {
					attackDamage = selfStats["PhysicalAttack"];
				}
				// With Armor 100, penetration 20, ARMORMod 320 and ARMORFactor 0.5: sqrt(80/320) =
				// 0.5, times 0.5 gives an armorDecimal of 0.25. Penetration above armor clamps to
				// 0.
				armorDecimal = (Mathf.Sqrt(Mathf.Max(0,(targetStats["Armor"] - selfStats["ArmorPenetration"]))/(float)tuning.ARMORMod) * (float)tuning.ARMORFactor);
			} else if (TargetAttribute == "MagicPower") {
				if (Effect == "TraitDamage") {
					attackDamage = effectValue;
				} else {
					attackDamage = selfStats["MagicPower"];
				}
				armorDecimal = (Mathf.Sqrt(Mathf.Max(0,(targetStats["MagicResistance"] - selfStats["SpellPenetration"]))/(float)tuning.MAGICRESISTANCEMod) * (float)tuning.MAGICRESISTANCEFactor);
			}
			
			// apply damage variance
			float affinityMod = UnityEngine.Random.Range(0.8f, 1f);
			attackDamage *= (float)affinityMod;
			
			// With base 200 and a 0.9 variance roll: 180, minus 25% armor is 135, times a 1.5 crit
			// is 202.5, and with Scale 1 truncates to 202. Any other TargetAttribute leaves
			// attackDamage at 0.
			int damageValue = (int)(((attackDamage - (attackDamage * armorDecimal)) * critDecimal) * Scale);
			
			bool success = targetEntry.Team.DamageEntry(targetEntry,selfEntry,damageValue,combatParams.IsCritical,actionComp.IsAbility);
			
			if (success) {
				selfEntry.OnDealtDamage(actionComp,this,targetEntry);
				// Life steal heals the caster by the flat LifeSteal stat, and only for hits that
				// succeed and aren't splash.
				if (!Splash) {
					selfEntry.Team.HealEntry(selfEntry,selfEntry,(int)selfStats["LifeSteal"]);
				}
			}
			
			return success;
			
		} 
		else if (Effect == "Heal") 
		{
			// With effectValue 100, HealingPower 50 and HEALINGMod 100: 100 + 100×0.5 = 150. After
			// a 0.9 roll and Scale 1 it becomes 135.
			float healValue = effectValue + effectValue*(selfStats["HealingPower"]/(float)tuning.HEALINGMod);
			float affinityMod = UnityEngine.Random.Range(0.8f,1f); // randomize the heal a bit
			healValue *= affinityMod;
			healValue *= Scale;
			return targetEntry.Team.HealEntry(targetEntry,selfEntry,(int)healValue);
		} 
		else if (Effect == "AddWard") 
		{
			float wardValue = effectValue*Scale;
			return targetEntry.Team.ApplyEntryWard(targetEntry,(int)wardValue);
		}
		else if (Effect == "AddEnergy") 
		{
			float energyValue = effectValue*Scale;
			return targetEntry.Team.AddEnergy(targetEntry,(int)energyValue);
		}
		else if (Effect == "Revive") 
		{
			float reviveValue = effectValue*Scale;
			return targetEntry.Team.ReviveEntry(targetEntry,selfEntry,reviveValue);
		}
		else if (Effect == "Kill") 
		{
			return targetEntry.Team.KillEntry(targetEntry,selfEntry);
		} 
		else if (Effect == "AddStatusEffect") 
		{
			return targetEntry.Team.AddStatusEffect(targetEntry.EntityId,selfEntry,combatParams.Trait,actionComp,this);
		}
		else if (Effect == "RemoveStatusEffect") 
		{
			return targetEntry.Team.RemoveStatusEffect(targetEntry.EntityId,this);
		} 
		else if (Effect == "LifeSwap") 
		{
			// transferAmt is a fraction. For caster 300 and target 800 at 0.5, the target takes
			// 500 and the caster heals 250. For caster 800 and target 300, both amounts are 150.
			// This step returns true whatever the outcomes.
			float transferAmt = effectValue*Scale;
			
			int selfStartHealth = ServiceLocator.CombatManager.round.GetHealth(selfEntry.EntityId);
			int targetStartHealth = ServiceLocator.CombatManager.round.GetHealth(targetEntry.EntityId);
			
			if (targetStartHealth > selfStartHealth) {
				// they have more health than us, so we swap health amounts
				int dmgToTarget = targetStartHealth - selfStartHealth; // the damage to send to target is equal to the difference in current health
				targetEntry.Team.DamageEntry(targetEntry,selfEntry,dmgToTarget,false,actionComp.IsAbility);
				targetEntry.Team.HealEntry(selfEntry,selfEntry,(int)(dmgToTarget*transferAmt));
			} else {
				// we have more health, so we're going to transfer over 'Scale%' of their life
				targetEntry.Team.DamageEntry(targetEntry,selfEntry,(int)(targetStartHealth*transferAmt),false,actionComp.IsAbility);
				targetEntry.Team.HealEntry(selfEntry,selfEntry,(int)(targetStartHealth*transferAmt));
			}
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Targeting counts as present only when Pattern is non-empty.
	/// </summary>
	public bool HasTargeting() {
		return !String.IsNullOrEmpty(Pattern);
	}
} // CombatEventAction

/// <summary>
/// One entry of an animation sequence. Loop and Speed default to 1 when config leaves them out.
/// </summary>
[System.Serializable]
public class AnimationSequenceAction
{
	public string Key;
	public int Loop;
	public float Speed;
	public void Initialize(Dictionary<string,object> data) 
	{
		Key = data.SafeGetString("Key");
		Loop = data.SafeGetInt("Loop",1);
		Speed = (float)data.SafeGetDouble("Speed",1);
	}
}

public class CombatSequenceParams
{
	public string Sender;
	public TraitComponent Trait;
	public string Proc;
	/// <summary>
	/// True only when Proc is exactly "Critical". A null Proc gives false.
	/// </summary>
	public bool IsCritical { 
		get { return this.Proc == "Critical"; }
	}
}
