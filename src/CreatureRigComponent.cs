/*
 * Plays skeletal animation for a creature that is either one rig on this object or a group of
 * child rigs. Init picks the mode. If this object has a JuiceboxCharacterController, it waits for
 * the skeleton. Otherwise it becomes a group: it adds a CreatureRigComponent to each child that
 * has a controller and counts their load reports through OnChildLoaded before CheckOnLoaded goes
 * on to the base. Each Play method and each visual override then acts on this rig or forwards the
 * same call to every child rig. animPump holds the queue of callbacks and pauses used for
 * staggered group animation and for the Imp special's fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreatureRigComponent : RigComponent
{
    /// <summary>
    /// Set to true by Init when this object has no controller of its own; every forwarding method
    /// branches on it.
    /// </summary>
    public bool IsGroup;
    public bool IsBiped = true;
    /// <summary>
    /// Null until ResetAnimPump builds a queue, and null again after KillAnimPump.
    /// </summary>
    protected PumpQueue animPump;
    /// <summary>
    /// Load reports received from children so far; CheckOnLoaded compares it with numChildren.
    /// </summary>
    protected int childrenLoaded;
    /// <summary>
    /// Number of direct children with a controller, counted in Init before any child is
    /// initialised.
    /// </summary>
    protected int numChildren;
    public CreatureRigComponent()
    {
    }

    /// <summary>
    /// The given callback is combined with any already registered, so calling Init twice registers
    /// it twice.
    /// </summary>
    public void Init(string defaultAnimation = null, TimeoutHandler onLoadedCallback = null)
    {
        this.DefaultAnimation = defaultAnimation;
        // Delegate.Combine returns the other operand when one is null, so passing no callback
        // leaves the current list unchanged.
        OnLoadedCallback = (TimeoutHandler)Delegate.Combine(OnLoadedCallback, onLoadedCallback);
        if (base.gameObject.HasComponent<JuiceboxCharacterController>())
        {
            this.SkeletonController = base.gameObject.GetComponent<JuiceboxCharacterController>();
            // Runs once the skeleton exists: it sets up the controller and then reports through
            // CheckOnLoaded.
            Callback onSkeletonReady = delegate()
            {
                this.initSkeleton();
                this.CheckOnLoaded();
			};
            // While the skeleton is still loading, the work is handed to the controller's
            // SkeletonReady hook, and assigning replaces any handler already there. Otherwise it
            // runs at once.
            if (!this.SkeletonController.IsLoaded)
            {
                this.SkeletonController.SkeletonReady = onSkeletonReady;
            }
            else
            {
                onSkeletonReady();
            }
        }
        else
        {
            this.IsGroup = true;
            this.numChildren = 0;
            // Counting comes before any child is initialised. A child whose skeleton is already
            // loaded reports back during its own Init, and with numChildren still 0 the check 1 <
            // 0 would fail and the group would pass after its first child.
            foreach (Transform child in base.gameObject.transform)
            {
                if (child.gameObject.HasComponent<JuiceboxCharacterController>())
                {
                    this.numChildren++;
                }
            }
            IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    Transform eachTransform = (Transform)enumerator.Current;
                    if (eachTransform.gameObject.HasComponent<JuiceboxCharacterController>())
                    {
                        // Each child gets this template id and default animation and reports to
                        // OnChildLoaded. With 3 children, CheckOnLoaded returns early at 1 and 2
                        // and reaches the base only at 3.
                        eachTransform.gameObject.AddComponent<CreatureRigComponent>().EntityTemplateId = this.EntityTemplateId;
                        eachTransform.gameObject.GetComponent<CreatureRigComponent>().Init(this.DefaultAnimation, new TimeoutHandler(OnChildLoaded));
                    }
                }
            }
        }
    }

    /// <summary>
    /// isSkeletonInited makes the controller setup run once, even if the ready callback fires
    /// again.
    /// </summary>
    protected virtual void initSkeleton()
    {
        if (this.isSkeletonInited)
        {
            return;
        }
        this.isSkeletonInited = true;
        this.initSkeletonController();
    }

    public void OnChildLoaded()
    {
        this.childrenLoaded++;
        this.CheckOnLoaded();
    }

    /// <summary>
    /// A group waits until every counted child has reported. A single rig, or a group with all
    /// children in, goes straight to the base check.
    /// </summary>
    public override void CheckOnLoaded()
    {
        if (this.IsGroup && this.childrenLoaded < this.numChildren)
        {
            return;
        }
        base.CheckOnLoaded();
    }

    /// <summary>
    /// Queues a play call for each child rig in transform order, each followed by a pause, so the
    /// children start one after another. With 3 children and a normal animation, the two pauses
    /// between the starts add up to 0.1 to 0.2 seconds.
    /// </summary>
    public void PlayGroupAnimation(string name, bool loop = false, bool instant = true, bool interrupt = true)
    {
        // Any queue from an earlier call is destroyed and a fresh one is built before the new
        // steps are added.
        this.ResetAnimPump();
        IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
        {
            while (enumerator.MoveNext())
            {
                Transform eachTransform = (Transform)enumerator.Current;
                if (eachTransform.gameObject != null && eachTransform.gameObject.HasComponent<CreatureRigComponent>())
                {
                    CreatureRigComponent crc = eachTransform.gameObject.GetComponent<CreatureRigComponent>();
                    // crc is declared inside the loop, so each queued lambda captures its own
                    // child rather than the last one.
                    this.animPump.AddCallback(delegate()
                    {
                        crc.PlayAnimation(name, loop, instant, interrupt, false);
                    }, null);
                    // The special uses a fixed 0.01 second gap; every other animation gets a
                    // random gap of 0.05 to 0.1 seconds.
                    if (name == BaseComponent.SPECIAL)
                    {
                        this.animPump.AddPause(0.01f);
                    }
                    else
                    {
                        this.animPump.AddPause(UnityEngine.Random.Range(0.05f, 0.1f));
                    }
                }
            }
        }
        // For the special, a global effect also plays 0.1 seconds later at a fixed offset from the
        // group's position.
        if (name == BaseComponent.SPECIAL)
        {
            this.SetTimeout(0.1f, delegate
            {
                ServiceLocator.CombatManager.PlayGlobalFx("Fx/PVPVfx/ImpPortal", base.gameObject.transform.position + new Vector3(110f, 45f, 100f), true, false);
            });
        }
        this.animPump.Start();
    }

    /// <summary>
    /// Gives each child rig this rig's DefaultAnimation, so that later default playback on a child
    /// matches the group; PlayDeathAnimation depends on this.
    /// </summary>
    public void CopyDefaultAnimationToChildren()
    {
        IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
        {
            while (enumerator.MoveNext())
            {
                Transform eachTransform = (Transform)enumerator.Current;
                if (eachTransform.gameObject != null && eachTransform.gameObject.HasComponent<CreatureRigComponent>())
                {
                    CreatureRigComponent crc = eachTransform.gameObject.GetComponent<CreatureRigComponent>();
                    crc.DefaultAnimation = this.DefaultAnimation;
                }
            }
        }
    }

    /// <summary>
    /// Default playback loops. The Play methods below play once, and each is routed to the children
    /// when this is a group.
    /// </summary>
    public void PlayDefaultAnimation()
    {
        if (this.IsGroup)
        {
            this.PlayGroupAnimation(this.DefaultAnimation, true, true, true);
        }
        else
        {
            this.PlayAnimation(this.DefaultAnimation, true, true, true, false);
        }
    }

    public void PlayAttackAnimation()
    {
        if (this.IsGroup)
        {
            this.PlayGroupAnimation(BaseComponent.ATTACK, false, true, true);
        }
        else
        {
            this.PlayAnimation(BaseComponent.ATTACK, false, true, true, false);
        }
    }

    public void PlayHitAnimation()
    {
        if (this.IsGroup)
        {
            this.PlayGroupAnimation(BaseComponent.HIT, false, true, true);
        }
        else
        {
            this.PlayAnimation(BaseComponent.HIT, false, true, true, false);
        }
    }

    /// <summary>
    /// Death becomes the new default, and a group also copies it to its children. Any later default
    /// playback, such as the Imp's return after its special, then stays on death instead of the
    /// earlier default.
    /// </summary>
    public void PlayDeathAnimation()
    {
        this.DefaultAnimation = BaseComponent.DEATH;
        if (this.IsGroup)
        {
            this.CopyDefaultAnimationToChildren();
            this.PlayGroupAnimation(this.DefaultAnimation, false, true, true);
        }
        else
        {
            this.PlayAnimation(this.DefaultAnimation, false, true, true, false);
        }
    }

    public void PlayReviveAnimation()
    {
        if (this.IsGroup)
        {
            this.PlayGroupAnimation(BaseComponent.REVIVE, false, true, true);
        }
        else
        {
            this.PlayAnimation(BaseComponent.REVIVE, false, true, true, false);
        }
    }

    public void PlaySpecialAnimation()
    {
        if (this.IsGroup)
        {
            this.PlayGroupAnimation(BaseComponent.SPECIAL, false, true, true);
        }
        else
        {
            this.PlayAnimation(BaseComponent.SPECIAL, false, true, true, false);
        }
    }

    public void PlayVictoryAnimation()
    {
        if (this.IsGroup)
        {
            this.PlayGroupAnimation(BaseComponent.VICTORY, false, true, true);
        }
        else
        {
            this.PlayAnimation(BaseComponent.VICTORY, false, true, true, false);
        }
    }

    /// <summary>
    /// Adds behaviour for each skin when the special animation starts; any other animation name
    /// does nothing here.
    /// </summary>
    public override void OnAnimationStart(string name)
    {
        // The scene is looked up in advance because the Warbeast impact handler captures it for
        // the camera shake.
        PvpMapScene map = ServiceLocator.SceneManager.GetActiveScene() as PvpMapScene;
        if (name == BaseComponent.SPECIAL)
        {
            if (this.SkeletonController.SkinName == "Imp")
            {
                // Replaces any sequence this rig had queued before the fade steps are added.
                this.ResetAnimPump();
                // The fade starts later the further left the rig sits. A localPosition.x of 100
                // gives 0, 0 gives 0.25 and -100 gives 0.5 seconds.
                float delay = (100f - base.gameObject.transform.localPosition.x) / 200f * 0.5f;
                float fadeTime = 0.1f;
                this.animPump.AddPause(delay);
                this.animPump.AddCallback(delegate()
                {
                    this.FadeOut(fadeTime);
                }, base.gameObject);
                // The rig stays faded for 1.5 seconds before the next step.
                this.animPump.AddPause(1.5f);
                // Fades back in, plays a global effect at the rig's position and returns to its
                // looping default animation.
                this.animPump.AddCallback(delegate()
                {
                    this.FadeIn(fadeTime);
                    ServiceLocator.CombatManager.PlayGlobalFx("Fx/UIAnims/CoinsCollectlow", base.gameObject.transform.position, true, false);
                    this.PlayAnimation(this.DefaultAnimation, true, true, true, false);
                }, base.gameObject);
                this.animPump.Start();
            }
            else if (this.SkeletonController.SkinName == "Warbeast")
            {
                // For the Warbeast, the effect waits for the animation's Impact event, then plays
                // at an offset from the rig and shakes the camera.
                this.AddAnimationEvent("Impact", delegate()
                {
                    ServiceLocator.CombatManager.PlayGlobalFx("Fx/PVPVfx/WarBeastImpact", base.gameObject.transform.position + new Vector3(20f, -58f, 0f), true, false);
                    map.ShakeCamera(10f, 0.5f);
                });
            }
            else if (this.SkeletonController.SkinName == "Golem")
            {
            }
        }
    }

    /// <summary>
    /// A group recurses into its child rigs, so nested groups reach every leaf; a leaf sets the
    /// alpha through its controller.
    /// </summary>
    public void SetAlpha(float value)
    {
        if (this.IsGroup)
        {
            IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    Transform eachTransform = (Transform)enumerator.Current;
                    if (eachTransform.gameObject != null && eachTransform.gameObject.HasComponent<CreatureRigComponent>())
                    {
                        CreatureRigComponent crc = eachTransform.gameObject.GetComponent<CreatureRigComponent>();
                        crc.SetAlpha(value);
                    }
                }
            }
        }
        else
        {
            this.SkeletonController.updateCharAlpha(value);
        }
    }

    /// <summary>
    /// Same forwarding as SetAlpha; only leaf rigs reach the base implementation.
    /// </summary>
    public override void SetColor(Color color)
    {
        if (this.IsGroup)
        {
            IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    Transform eachTransform = (Transform)enumerator.Current;
                    if (eachTransform.gameObject != null && eachTransform.gameObject.HasComponent<CreatureRigComponent>())
                    {
                        CreatureRigComponent crc = eachTransform.gameObject.GetComponent<CreatureRigComponent>();
                        crc.SetColor(color);
                    }
                }
            }
        }
        else
        {
            base.SetColor(color);
        }
    }

    /// <summary>
    /// Children fade over the same duration, so the whole group fades together.
    /// </summary>
    public override void FadeIn(float time = 0.25f)
    {
        if (this.IsGroup)
        {
            IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    Transform eachTransform = (Transform)enumerator.Current;
                    if (eachTransform.gameObject != null && eachTransform.gameObject.HasComponent<CreatureRigComponent>())
                    {
                        CreatureRigComponent crc = eachTransform.gameObject.GetComponent<CreatureRigComponent>();
                        crc.FadeIn(time);
                    }
                }
            }
        }
        else
        {
            base.FadeIn(time);
        }
    }

    public override void PauseAnimation()
    {
        if (this.IsGroup)
        {
            IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    Transform eachTransform = (Transform)enumerator.Current;
                    if (eachTransform.gameObject != null && eachTransform.gameObject.HasComponent<CreatureRigComponent>())
                    {
                        CreatureRigComponent crc = eachTransform.gameObject.GetComponent<CreatureRigComponent>();
                        crc.PauseAnimation();
                    }
                }
            }
        }
        else
        {
            base.PauseAnimation();
        }
    }

    public override void BulletTime(float amount = 0, float time = 0.1f)
    {
        if (this.IsGroup)
        {
            IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    Transform eachTransform = (Transform)enumerator.Current;
                    if (eachTransform.gameObject != null && eachTransform.gameObject.HasComponent<CreatureRigComponent>())
                    {
                        CreatureRigComponent crc = eachTransform.gameObject.GetComponent<CreatureRigComponent>();
                        crc.BulletTime(amount, 0.1f);
                    }
                }
            }
        }
        else
        {
            base.BulletTime(amount, 0.1f);
        }
    }

    /// <summary>
    /// Resumes along the same forwarding path as PauseAnimation.
    /// </summary>
    public override void ResumeAnimation()
    {
        if (this.IsGroup)
        {
            IEnumerator enumerator = base.gameObject.transform.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    Transform eachTransform = (Transform)enumerator.Current;
                    if (eachTransform.gameObject != null && eachTransform.gameObject.HasComponent<CreatureRigComponent>())
                    {
                        CreatureRigComponent crc = eachTransform.gameObject.GetComponent<CreatureRigComponent>();
                        crc.ResumeAnimation();
                    }
                }
            }
        }
        else
        {
            base.ResumeAnimation();
        }
    }

    /// <summary>
    /// FadeIn is overridden above, so a group fades in every child after the summon effect plays at
    /// this position.
    /// </summary>
    public void Summon()
    {
        ServiceLocator.CombatManager.PlayGlobalFx("Fx/PVPVfx/CreatureSummonFx", base.gameObject.transform.position, false, false);
        this.FadeIn(0.25f);
    }

    public void SetText(string text)
    {
    }

    /// <summary>
    /// Overrides the base with an empty body, so SetHair has no effect on a creature.
    /// </summary>
    public override void SetHair(int type, Color color)
    {
    }

    /// <summary>
    /// Destroys the previous queue through KillAnimPump and builds an empty one with Interval 0, so
    /// callers always start from an empty sequence.
    /// </summary>
    public void ResetAnimPump()
    {
        this.KillAnimPump();
        this.animPump = new PumpQueue();
        this.animPump.Interval = 0f;
    }

    /// <summary>
    /// The null check lets this run on a rig that never built a queue, and clearing the field makes
    /// a second call do nothing.
    /// </summary>
    public void KillAnimPump()
    {
        if (this.animPump != null)
        {
            this.animPump.Destroy();
            this.animPump = null;
        }
    }
}
