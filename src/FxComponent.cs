/*
 * Holds an effect's timing, colour flash, camera shake and sound settings, plus up to two effect
 * configurations read from Effect1 and Effect2.
 */
using System;
using System.Collections.Generic;

public class FxComponent : BaseComponent
{
    public const string FX_TYPE_HIT = "Hit";
    public const string FX_TYPE_DISCHARGE = "Discharge";
    public const string FX_TYPE_STORM = "Storm";

    public string Type;
    public string SubType;
    public string ColorFlash;
    public double ColorFlashDuration;
    public bool CameraShake;
    public double CameraShakeAfter;
    public double DamageDelay;
    public EffectConfiguration PrimaryEffect;
    public EffectConfiguration SecondaryEffect;
    public string PrimarySound;
    public string SecondarySound;
    public FxComponent()
    {
    }

    /// <summary>
    /// PrimaryEffect is always created, even with no Effect1 key. SecondaryEffect becomes null when
    /// Effect2 is missing or names no effect, so HasSecondaryEffect then reads false.
    /// </summary>
    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);

        this.PrimaryEffect = new EffectConfiguration();
        if (componentData.ContainsKey("Effect1"))
        {
            this.PrimaryEffect.InitializeFromConfiguration(componentData["Effect1"] as Dictionary<string, object>);
        }

        this.SecondaryEffect = new EffectConfiguration();
        if (componentData.ContainsKey("Effect2"))
        {
            this.SecondaryEffect.InitializeFromConfiguration(componentData["Effect2"] as Dictionary<string, object>);
        }
        else
        {
            this.SecondaryEffect = null;
        }
        if (this.SecondaryEffect != null && string.IsNullOrEmpty(this.SecondaryEffect.Effect))
        {
            this.SecondaryEffect = null;
        }
    }

    public bool HasSecondaryEffect
    {
        get
        {
            return this.SecondaryEffect != null && !string.IsNullOrEmpty(this.SecondaryEffect.Effect);
        }
    }

    public bool HasPrimaryEffect
    {
        get
        {
            return this.PrimaryEffect != null && !string.IsNullOrEmpty(this.PrimaryEffect.Effect);
        }
    }
}
