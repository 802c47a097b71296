/*
 * Drives one Spine character rig through the PririvanCharacterController on the same GameObject.
 * Init must run first. It resolves the hero template's AnimationComponent and waits for the
 * skeleton to load. Then initSkeleton finds the hair slots, and queued load callbacks fire after a
 * short delay. PlayAnimation maps logical names to Spine names, and PlayAnimationWithSpineName
 * either starts an animation at once or queues it. OnAnimationComplete, registered on the
 * controller, advances sequences, starts queued animations, falls back to the default animation
 * and fires one-shot callbacks. The fields loop, nextAnimation, animationAction and animationSpeed
 * carry this state between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class RigComponent : MonoBehaviour
{
    /// <summary>
    /// Assigned in Init. Nearly every method dereferences it, so they need Init to have run.
    /// </summary>
    public PririvanCharacterController SkeletonController;

    /// <summary>
    /// These are logical names; AnimationMap.GetAnimation turns them into the Spine animation names
    /// the controller plays.
    /// </summary>
    public const string FRONT_WALK = "FrontWalk";
    public const string BACK_WALK = "BackWalk";
    public const string FRONT_RUN = "FrontRun";

    public const string TOWN_IDLE = "TownIdle";
    public const string EQUIP = "Equip";
    public const string PUMP = "Pump";
    public const string VICTORY = "Victory";
    public const string ATTACK = "Attack";
    public const string ATTENTION = "Attention";
    public const string PVP_IDLE = "PvpIdle";

    public const string DEATH = "Death";
    public const string HIT = "Hit";
    public const string REVIVE = "Revive";
    public const string CAST = "Cast";
    public const string SLASH_H = "SlashH";
    public const string SLASH_V = "SlashV";
    public const string SPECIAL = "Special";

    public string EntityId;
    public string EntityTemplateId;
    /// <summary>
    /// Set by Init; read by OnShowHeroDetails and OnRigClick.
    /// </summary>
    protected EntityPersistentData heroData;

    /// <summary>
    /// Logical animation the rig returns to after a non-looping play. PlayDeathAnimation sets it to
    /// Death, and revive restores it from IdleAnimation.
    /// </summary>
    public string DefaultAnimation;
    /// <summary>
    /// Idle passed to Init (TownIdle when null), kept so revive can restore DefaultAnimation.
    /// </summary>
    public string IdleAnimation;
    /// <summary>
    /// Taken from the entity template's AnimationComponent, not from this GameObject.
    /// </summary>
    protected AnimationComponent AnimationMap;
    /// <summary>
    /// Set to the template's stats Class followed by Sex once the skeleton is loaded.
    /// </summary>
    protected string baseName;

    /// <summary>
    /// Hair type and colour are remembered so setAnimation can reapply them on every animation
    /// change.
    /// </summary>
    protected int hairType;
    protected Color hairColor = Color.white;
    protected Color skinTone;

    /// <summary>
    /// Loop flag of the last play request; setAnimation copies it to the controller and
    /// OnAnimationComplete reads it to decide on falling back to the default.
    /// </summary>
    protected bool loop = true;
    /// <summary>
    /// Multicast delegate built up by Init and AwaitLoad; CheckOnLoaded schedules it once and
    /// clears it.
    /// </summary>
    public TimeoutHandler OnLoadedCallback;
    /// <summary>
    /// One-shot: invoked and cleared when an animation outside a sequence completes.
    /// </summary>
    public TimeoutHandler OnAnimationCompleteCallback;
    /// <summary>
    /// Spine name queued by a non-instant play; OnAnimationComplete starts it.
    /// </summary>
    protected string nextAnimation;
    /// <summary>
    /// When set, the next completion outside a sequence calls OnPickNextAction once and resets it.
    /// </summary>
    public bool pickOnAnimComplete;
    /// <summary>
    /// Counts completions of the current sequence action against its Loop value.
    /// </summary>
    protected int loopCounter;

    /// <summary>
    /// When false, initSkeleton skips the slot scan and SetHair only stores values.
    /// </summary>
    protected bool useCustomHair = true;
    /// <summary>
    /// -1 means the slot was not found; SetSlotAttachment and SetSlotColor skip it.
    /// </summary>
    protected int topHairSlotIndex = -1;
    protected int bottomHairSlotIndex = -1;
    protected int extensionHairSlotIndex = -1;
    protected int facialHairSlotIndex = -1;

    /// <summary>
    /// Stops initSkeleton from running twice. Until it is true, SetHair and SetSkinTone only store
    /// their values.
    /// </summary>
    protected bool isSkeletonInited;
    public bool IsLoaded { get { return SkeletonController.IsLoaded;} }


    /// <summary>
    /// Maps Spine event names to callbacks; created in Init, filled by AddAnimationEvent, run by
    /// HandleAnimationEvent.
    /// </summary>
    protected Dictionary<string, List<TimeoutHandler>> animationEvents;
    /// <summary>
    /// Remaining sequence actions, consumed from the front.
    /// </summary>
    protected List<AnimationSequenceAction> animationSequence;
    /// <summary>
    /// Sequence action now playing; while non-null, OnAnimationComplete runs in sequence mode.
    /// </summary>
    protected AnimationSequenceAction animationAction;
    /// <summary>
    /// Speed to restore after a sequence ends or after bullet time.
    /// </summary>
    protected float animationSpeed = 1f;

    /// <summary>
    /// PlayRandomIdleAnimation picks one of these uniformly; Random.Range with ints excludes the
    /// upper bound, so every index is valid.
    /// </summary>
    public static string[] IDLES_WITH_WEAPONS = { EQUIP, VICTORY, ATTACK, ATTENTION };
    public static string[] IDLES_WITHOUT_WEAPONS = { CAST };
    public static string[] ATTACK_ANIMATIONS = { SLASH_H, SLASH_V };

    /// <summary>
    /// Returns the Spine name, not the logical name.
    /// </summary>
    public string CurrentAnimation
    {
        get { return SkeletonController.currentAnimation; }
    }

    public EntityPersistentData HeroData
    {
        get { return heroData; }
    }

	#region lifecycle

    /// <summary>
    /// Initialize this component by pulling the appropriate data from the entity 
    /// persistence data and passing it to the controller to initialize it to reflect it.
    /// </summary>
    public void Init(EntityPersistentData data, string idleAnimation=null, TimeoutHandler onLoadedCallback = null)
    {
        this.heroData = data;
        EntityId = data.EntityId;
        EntityTemplateId = data.EntityTemplateId;

        // The lookup uses the parsed template id. The template's AnimationComponent supplies the
        // name map used by every later play call.
        GameObject heroObj = ServiceLocator.EntityTemplates.getEntityTemplateByName(Util.ParseTarget(data.EntityTemplateId));
        AnimationMap = heroObj.GetComponent<AnimationComponent>();

        if (idleAnimation == null)
        {
            idleAnimation = TOWN_IDLE;
        }

        // Both start as the chosen idle; death and revive later change only DefaultAnimation.
        DefaultAnimation = IdleAnimation = idleAnimation;
        // Added with +=, so it joins callbacks already queued through AwaitLoad.
        OnLoadedCallback += onLoadedCallback;

        SkeletonController = gameObject.GetComponent<PririvanCharacterController>();
        // Re-running Init discards any events added earlier.
        animationEvents = new Dictionary<string, List<TimeoutHandler>>();

        // hairType must be set before initSkeleton, which applies it through SetHair;
        // CheckOnLoaded then releases the queued load callbacks.
        Callback loadedCallback = delegate
        {
            StatisticsComponent stats = heroObj.GetComponent<StatisticsComponent>();
            baseName = stats.Class + stats.Sex;

            // by not wrapping these in the try catch, I'll cause exceptions to happen in the loading step
            hairType = data.Stats.HairType;

            initSkeleton();
            CheckOnLoaded();
        };

        // SkeletonReady is assigned rather than added to, so only the latest Init's closure is
        // kept; an already loaded controller runs it at once.
        if (!SkeletonController.IsLoaded)
        {
            SkeletonController.SkeletonReady = loadedCallback;
        }
        else
        {
            loadedCallback();
        }
    }

    protected virtual void initSkeleton()
    {
        if (!isSkeletonInited)
        {
            isSkeletonInited = true;

            // Runs once because of the guard, so HandleAnimationEvent is never subscribed twice.
            initSkeletonController();

            if (!useCustomHair)
            {
                return;
            }

            // Each of the four named hair slots records its index and is marked custom; other
            // slots are untouched.
            int len = SkeletonController.Skeleton.Slots.Count;
            for (int i = 0; i < len; ++i)
            {
                Spine.Slot slot = SkeletonController.Skeleton.Slots[i];

                if (slot.Data.Name == "hair_f")
                {
                    topHairSlotIndex = i;
                    slot.IsCustom = true;
                }
                else if (slot.Data.Name == "hair_b")
                {
                    bottomHairSlotIndex = i;
                    slot.IsCustom = true;
                }
                else if (slot.Data.Name == "hair_e")
                {
                    extensionHairSlotIndex = i;
                    slot.IsCustom = true;
                }
                else if (slot.Data.Name == "scruff")
                {
                    facialHairSlotIndex = i;
                    slot.IsCustom = true;
                }
            }

            // The hair is first applied in the stored hairColor, white unless set before the
            // skeleton loaded. setAnimation later reapplies it.
            SetHair(hairType, hairColor);
        }
    }
    
    protected void initSkeletonController()
    {
        SkeletonController.OnSkeletonAnimationEvent += HandleAnimationEvent;
        // Done before any hair is applied, as part of the one-time skeleton setup.
        SkeletonController.SetShader("tk2d/PririVanCharacter");
    }

    /// <summary>
    /// This runs the latent code behind the AwaitLoad method, you shouldn't have to run this elsewhere.
    /// </summary>
    public virtual void CheckOnLoaded()
    {
        if (OnLoadedCallback == null)
        {
            return;
        }

        if (OnLoadedCallback != null)
        {
            // The field is cleared before scheduling, so each batch runs once; callbacks added
            // afterwards form a new batch. The batch fires 0.15 s later via SetTimeout.
            TimeoutHandler callback = OnLoadedCallback;
            OnLoadedCallback = null;
            this.SetTimeout(0.15f, callback);
        }
    }

    /// <summary>
    /// Insert a callback into the stack that will be called after the SkeletonController has
    /// finished loading. If it's already loaded, it will run immediately.
    /// </summary>
    /// <param name="callback"></param>
    public virtual void AwaitLoad(TimeoutHandler callback)
    {
        // If the skeleton is loaded this runs synchronously; otherwise it waits for the loaded
        // closure's CheckOnLoaded.
        if (SkeletonController != null && IsLoaded)
        {
            callback();
        }
        else
        {
            OnLoadedCallback += callback;
        }
    }

    #endregion

	#region user interaction
    public void OnShowHeroDetails()
    {
        HeroDetailsPopup popup = ServiceLocator.UIManager.QueuePopup<HeroDetailsPopup>("HeroDetailsPopup") as HeroDetailsPopup;

        // The popup gets the hero id and a one-item list holding that same id.
        popup.Init(heroData.EntityId, new List<string>{heroData.EntityId}, false);
    }

    public void OnRigClick()
    {
        SkeletonController.OnRigClick(heroData.EntityId);

        // Looks up the template by the unparsed EntityTemplateId; the tap sound plays only when
        // the template has a non-empty Tap clip.
        GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(EntityTemplateId);
        CharacterAudioComponent template_audio = template.GetComponent<CharacterAudioComponent>();

        if (template_audio != null && !string.IsNullOrEmpty(template_audio.Tap))
        {
            ServiceLocator.SoundManager.PlayClip(template_audio.Tap, gameObject.GetAudioPosition());
        }

        PlayAttentionAnimation();
    }
	#endregion

	#region animations

    public void PlayDefaultAnimation()
    {
        // Looping and non-interrupting: if the default is already current,
        // PlayAnimationWithSpineName returns without changes.
        PlayAnimation(DefaultAnimation, true, true, false);
    }

    public void PlayFrontWalkAnimation()
    {
        PlayAnimation(FRONT_WALK, true, true, false);
    }

    public void PlayBackWalkAnimation()
    {
        PlayAnimation(BACK_WALK, true, true, false);
    }

    public void PlayVictoryAnimation()
    {
        // Non-looping with interrupt on, so a repeat mid-animation restarts it, and completion
        // falls back to the default.
        PlayAnimation(VICTORY, false, true);
    }

    public void PlayVictoryLoop()
    {
        // Loops and restarts even if Victory is already mid-play.
        PlayAnimation(VICTORY, loop:true, instant:true, interrupt:true);
    }

    public void PlayPumpAnimation()
    {
        PlayAnimation(PUMP, false, true);
    }

    public void PlayAttentionAnimation()
    {
        PlayAnimation(ATTENTION, false, true);
    }

    public void PlayEquipAnimation()
    {
        PlayAnimation(EQUIP, false, true);
    }

    public void PlayAttackAnimation()
    {
        int randomIndex = Random.Range(0, ATTACK_ANIMATIONS.Length);
        PlayAnimation(ATTACK_ANIMATIONS[randomIndex], false, true);
    }

    public void PlayMarchingAnimation()
    {
        PlayAnimation(FRONT_RUN, true, true, false);
        // The offset is applied after the run loop starts.
        SkeletonController.ApplyRandomOffset();
    }

    // when a hero dies, normal battle begin animations will cause
    // the death anim to play again (2nd death frame, beginning alive)
    // Set putting it back into the idle stack... so that revive works properly
    // because we're not actually destroying the heros when they die in the battle

    public void PlayDeathAnimation()
    {
        // Set before playing so OnAnimationComplete does not return to idle, which it skips while
        // DefaultAnimation is Death, and so PlayDefaultAnimation replays death.
        DefaultAnimation = DEATH;
        PlayAnimation(DEATH, instant: true, interrupt: true);
    }

    public void PlayReviveAnimation()
    {
        // Revive is non-looping, so on completion OnAnimationComplete sees it differs from the
        // restored default and returns to the idle.
        DefaultAnimation = IdleAnimation;
        PlayAnimation(REVIVE, instant: true, interrupt: true);
    }

    public void PlayHitAnimation()
    {
        PlayAnimation(HIT, instant: true, interrupt: true);
    }

    public void PlayCastAnimation()
    {
        PlayAnimation(CAST, instant: true, interrupt: true);
    }

    public string GetSpineAnimationName(string name)
    {
        return AnimationMap.GetAnimation(name);
    }

    public void PlayAnimation(string name, bool loop = false, bool instant = true, bool interrupt = true, bool pickOnNext = false)
    {
        // Maps the logical name to its Spine name; sequence actions skip this and pass Spine names
        // directly.
        name = AnimationMap.GetAnimation(name);
        PlayAnimationWithSpineName(name, loop, instant, interrupt, pickOnNext);
    }

    public void PlayAnimationWithSpineName(string name, bool loop = false, bool instant = true, bool interrupt = true, bool pickOnNext = false)
    {
        // With nothing playing there is nothing to queue behind, so the request is forced instant.
        if (string.IsNullOrEmpty(SkeletonController.currentAnimation))
        {
            instant = true;
        }

        // only interrupt animations if asked
        if (SkeletonController.currentAnimation == name)
        {
            // if the animations are the same and we want to make it instant_pick_next
            // and we're mid animation, clear it and try again
            if (instant && interrupt)
            {
                // Clearing empties the current name, so the setAnimation below starts the same
                // animation again from the beginning. For example, a second Hit mid-Hit restarts
                // it.
                if (SkeletonController.IsMidAnimation)
                {
                    ClearAnimation();
                }
            }
            else
            {
                // after trying to be sure, if you asked for non-interrupt we return here.
                return;
            }
        }

        // Stored even when queued; setAnimation copies it to the controller when the animation
        // actually starts.
        this.loop = loop;

        if (instant)
        {
            // An instant play drops any earlier queued animation.
            setAnimation(name);
            nextAnimation = null;
        }
        else
        {
            nextAnimation = name;
        }

        // Only honoured for non-looping plays, because looping ones never complete.
        if (!loop && pickOnNext)
        {
            pickOnAnimComplete = true;
        }

        // A looping instant play leaves the controller's completion handler as it was.
        if (!instant || !loop)
        {
            SkeletonController.OnAnimationComplete = OnAnimationComplete;
        }
    }

    /// <summary>
    /// Accepts and plays a sequence of animations.
    /// Meant to handle complex animations that involve any number of frames or animation sequences.
    /// See "AnimationSequenceAction" for how this data should be structured.
    /// </summary>
    /// <param name="seq"></param>
    public void PlayAnimationSequence(List<AnimationSequenceAction> seq)
    {
        // The caller's list is used directly and emptied as actions run.
        animationSequence = seq;
        // Restored by RunNextAnimationAction once the sequence runs out.
        animationSpeed = SkeletonController.AnimationSpeed; // store the speed going in to reset it correctly later..
        RunNextAnimationAction();
    }
    // plays the next animation in the sequence

    public void RunNextAnimationAction()
    {
        if ((animationSequence != null) && (animationSequence.Count > 0))
        {
            // Pops the front action, resets its loop count, applies its speed and plays its Key as
            // a Spine name. The play is non-looping, so completion comes back here through
            // OnAnimationComplete.
            animationAction = animationSequence[0];
            animationSequence.RemoveAt(0);
            loopCounter = 0;
            SetAnimationSpeed(animationAction.Speed);
            PlayAnimationWithSpineName(animationAction.Key, false, true, true, false);
        }
        else
        {
            // Also reached at once for an empty or null sequence. With animationAction now null,
            // the direct OnAnimationComplete call takes the normal path: default fallback,
            // pick-next and the completion callback.
            animationSequence = null;
            animationAction = null;
            SetAnimationSpeed(animationSpeed); // set back the animation speed
            OnAnimationComplete(SkeletonController.currentAnimation);
        }
    }

    public void ClearAnimationSequence()
    {
        // Drops only the sequence state; speed and the current animation stay as they are.
        animationSequence = null;
        animationAction = null;
    }

    /// <summary>
    /// Overridable event runs on animation start..
    /// For example, visual effects can be triggered here easily.
    /// </summary>
    /// <param name="name"></param>
    public virtual void OnAnimationStart(string name)
    {

    }

    public void ClearAnimation()
    {
        // The empty-name path sets the controller's current animation to empty, and
        // OnAnimationStart receives an empty string.
        setAnimation(string.Empty);
    }

    public void SetAnimationSpeed(float speed)
    {
        // Also the onupdate target of the BulletTime tween.
        SkeletonController.AnimationSpeed = speed;
    }

    public void OnFinishMarching()
    {
        // Resets to 1, not to the stored animationSpeed.
        SkeletonController.AnimationSpeed = 1f;
        PlayDefaultAnimation();
    }

    public virtual void PauseAnimation()
    {
        // ResumeAnimation clears this flag.
        SkeletonController.Paused = true;
    }

    public virtual void BulletTime(float amount=0, float time=0.1f)
    {
		// store the current animation speed, unless a sequence already holds the speed to return to
		if (animationAction == null)
		{
			// A running sequence already holds the speed to return to, so it is not overwritten
			// here.
			animationSpeed = SkeletonController.AnimationSpeed;
		}
		
        // The tween is named so ResumeAnimation can stop it. For example, speed 1, amount 0 and
        // time 0.1 ramp the speed to 0 over 0.1 s through SetAnimationSpeed.
        iTween.ValueTo(gameObject, iTween.Hash("name", "AnimationPause", "from", SkeletonController.AnimationSpeed, "to", amount, "time", time, "onupdate", "SetAnimationSpeed"));
    }

    public virtual void ResumeAnimation()
    {
        // The tween must stop first, or its updates would overwrite the restored speed.
        iTween.StopByName(gameObject,"AnimationPause");
        if (animationAction != null)
        {
            SkeletonController.AnimationSpeed = animationAction.Speed;
        }
        else
        {
            SkeletonController.AnimationSpeed = animationSpeed;
        }

        SkeletonController.Paused = false;
    }

    public virtual void OnAnimationComplete(string previousAnimation)
    {
        // Unity's overloaded null check makes a completion arriving after destruction do nothing.
        if (this != null && SkeletonController != null)
        {
            // Cleared first; any non-looping play below registers it again.
            SkeletonController.OnAnimationComplete = null;

            if (animationAction != null)
            {
                loopCounter++;
                // With Loop 3 the action replays after its first and second completion and
                // advances after the third; Loop 0 or 1 advances after the first.
                if (loopCounter >= animationAction.Loop)
                {
                    RunNextAnimationAction();
                }
                else
                {
                    PlayAnimationWithSpineName(animationAction.Key, false, true, true, false);
                }
            }
            else
            {
                // A queued animation starts here unless it is already current; this also changes
                // which loop flag the check below sees.
                if (nextAnimation != null && SkeletonController.currentAnimation != nextAnimation)
                {
                    setAnimation(nextAnimation);
                    nextAnimation = null;
                }
                // if we're still in the original animation, it was looping.. so leave it be..
                // and we set the original animation back to where it was
                if (!loop && previousAnimation != AnimationMap.GetAnimation(DefaultAnimation) && DefaultAnimation != DEATH)
                {
                    PlayAnimation(DefaultAnimation, true);
                }

                if (pickOnAnimComplete)
                {
                    pickOnAnimComplete = false;
                    SkeletonController.OnPickNextAction();
                }

                if (OnAnimationCompleteCallback != null)
                {
                    // Copied and cleared before invoking, so the callback can register a new one.
                    TimeoutHandler callback = OnAnimationCompleteCallback;
                    OnAnimationCompleteCallback = null;
                    callback();
                }
            }
        }
    }

    protected void setAnimation(string name)
    {
        // we need to make sure the controller knows that it's suddenly no
        // longer mid-animation.
        if (SkeletonController.IsMidAnimation)
        {
            // Tells the controller it is no longer mid-animation before the name changes.
            SkeletonController.ClearAnimation();
        }

        if (string.IsNullOrEmpty(name))
        {
            SkeletonController.currentAnimation = string.Empty;
        }
        else
        {
            SkeletonController.loop = loop;
            SkeletonController.currentAnimation = name;

			// Apply hair color and update slots
			SetHair(hairType, hairColor);
        }

        // Clears anything enqueued inside the controller, so only this animation plays.
        SkeletonController.enqueuedAnimation = null;

        OnAnimationStart(name);
    }

    public void PlayRandomIdleAnimation()
    {
        int randomIndex = Random.Range(0, IDLES_WITH_WEAPONS.Length);
        // Non-looping, so OnAnimationComplete returns to the default afterwards.
        PlayAnimation(IDLES_WITH_WEAPONS[randomIndex], false, true);
    }
	#endregion
	
	#region special effects
	
	public virtual void FadeIn(float time = 0.25f)
    {
        gameObject.SetActive(true);
        // The object is activated before the tween. iTween sends updateCharAlpha to the GameObject
        // on each update with alpha from 0 to 1.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", time, "onupdate", "updateCharAlpha"));
    }

    public virtual void FadeOut(float time = 0.25f)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", time, "onupdate", "updateCharAlpha"));
    }

    public void FadeOutAndDestroy(float time = 0.25f)
    {
        // When the fade finishes, iTween calls destroyThis.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", time, "onupdate", "updateCharAlpha", "oncomplete", "destroyThis"));
    }

    public void destroyThis()
    {
        // Unity's null check guards against an object already destroyed.
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // Drops event callbacks and the pending completion callback so they cannot run for a
        // destroyed rig.
        ClearAnimationEvents();
        OnAnimationCompleteCallback = null;
    }

    public virtual void SetColor(Color color)
    {
        SkeletonController.TintColor = color;
    }

	public virtual void SetHair(int type, Color color)
	{
		// Stored first so values set before the skeleton loads survive until initSkeleton applies
		// them.
		hairType = type;
		hairColor = color;

        if (!isSkeletonInited || !useCustomHair)
        {
            return;
        }

        // Any exception from the controller is caught and discarded.
        try
        {
            // For example, type 3 facing forward gives "attachment_A_3" for all four hair slots.
            string prefix = "attachment_" + (IsFacingForward() ? "A" : "B");
            string suffix = "_" + type;

            SetSlotAttachment(topHairSlotIndex, prefix + suffix);
            SetSlotAttachment(bottomHairSlotIndex, prefix + suffix);
            SetSlotAttachment(extensionHairSlotIndex, prefix + suffix);
            SetSlotAttachment(facialHairSlotIndex, prefix + suffix);

            SetSlotColor(topHairSlotIndex, color);
            SetSlotColor(bottomHairSlotIndex, color);
            SetSlotColor(extensionHairSlotIndex, color);
            SetSlotColor(facialHairSlotIndex, color);
        }
        catch (System.Exception)
        {
        }
	}

	public void SetSkinTone(Color color)
	{
		skinTone = color;

        // Before the skeleton is initialised the tone is only stored.
        if (!isSkeletonInited)
        {
            return;
        }

        SkeletonController.SetSkinTone(color);
	}


    public void SetSlotAttachment(int slotIndex, string attachmentName)
    {
        if (slotIndex == -1)
        {
            return;
        }

        SkeletonController.SetSlotAttachment(slotIndex, attachmentName);
    }

    public void SetSlotColor(int slotIndex, Color color)
    {
        if (slotIndex == -1)
        {
            return;
        }

        SkeletonController.SetSlotColor(slotIndex, color);
    }

	public bool IsFacingForward()
	{
		// Only the BackWalk animation counts as facing away; the comparison uses Spine names.
		return SkeletonController.currentAnimation != AnimationMap.GetAnimation(BACK_WALK);
	}
	#endregion
	
	#region animation interactions

    public void AddAnimationEvent(string name, TimeoutHandler callback)
    {
        // Several callbacks per event name are kept, duplicates included, and run in the order
        // added. Needs Init to have created the map.
        if (!animationEvents.ContainsKey(name))
        {
            animationEvents.Add(name, new List<TimeoutHandler>());
        }

        animationEvents[name].Add(callback);
    }

    public void ClearAnimationEvents()
    {
        // Null before Init, and OnDestroy can run without Init.
        if (animationEvents != null)
        {
            animationEvents.Clear();
        }
    }

    protected void HandleAnimationEvent(string name, PririvanCharacterController controller)
    {
        // Events with no registered callbacks are ignored.
        if (animationEvents.ContainsKey(name))
        {
            foreach (TimeoutHandler method in animationEvents[name])
            {
                method();
            }
        }
    }
    
    public Vector3 GetSlotWorldPosition(string slotName)
    {
        // GetSlotLocalPosition returns the controller's value as is; here it is transformed by
        // this object's transform.
        return transform.TransformPoint(SkeletonController.GetWorldPosition(slotName));
    }

    public Vector3 GetSlotLocalPosition(string slotName)
    {
        return SkeletonController.GetWorldPosition(slotName);
    }
	#endregion
	
	#region Town Specific
    private bool m_DoTownAnimation = false;

    public bool DoTownAnimation
    {
        get
        {
            return m_DoTownAnimation;
        }

        set
        {
            // Only a change from false to true starts the tick chain, so setting true again does
            // not start a second one. Setting false ends the chain at its next tick.
            if (value && !m_DoTownAnimation)
            {
                m_DoTownAnimation = true;
                TownAnimationTick(isFirst: true);
            }
            else
            {
                m_DoTownAnimation = false;
            }
        }
    }

    /// <summary>
    /// Each tick reschedules itself at a random delay between 20 and 45 seconds.
    /// </summary>
    private const float m_townIdleTickTimeMin = 20f;
    private const float m_townIdleTickTimeMax = 45f;

    public void TownAnimationTick(bool isFirst = false)
    {
        // A destroyed rig, a cleared flag or a missing controller ends the chain.
        if (this != null && m_DoTownAnimation && SkeletonController != null)
        {
            if (isFirst)
            {
                // The first tick makes TownIdle the default and loops it.
                DefaultAnimation = TOWN_IDLE;
                PlayAnimation(DefaultAnimation, true);
            }
            else if (SkeletonController.currentAnimation == AnimationMap.GetAnimation(DefaultAnimation))
            {
                PlayRandomIdleAnimation();
            }

            float time = Random.Range(m_townIdleTickTimeMin, m_townIdleTickTimeMax);
            // Passes no argument, so later ticks take the isFirst false path.
            this.SetTimeout(time, () => TownAnimationTick());
        }
    }
	#endregion

}
