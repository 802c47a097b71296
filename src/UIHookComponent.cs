using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Tutorial hook data for a template: an array of hook elements built from the UIHooks config
/// entry.
/// </summary>
public class UIHookComponent : BaseComponent
{
    // Action types
    public const string CLOSE_ALL_POPUPS = "CloseAllPopups";
    public const string DISPLAY_UI_HINT = "DisplayUIHint";

    // Hook Targets
    public const string SPOTLIGHT_UI = "SpotlightUI";
    public const string SPOTLIGHT_FIXTURE = "SpotlightFixture";
    public const string SPOTLIGHT_FOCUS_FIXTURE = "SpotlightAndFocusFixture";
    public const string FOCUS_FIXTURE = "FocusFixture";
    public const string SELECT_FIXTURE = "SelectFixture";
    public const string FLYUP_TEXT = "FlyupText";

    // Skip condition types
    public const string END_ON_UI_CLOSE = "EndOnUIClose";
    public const string END_ON_UI_CLICK = "EndOnUIClick";
    public const string END_ON_SCENE_CHANGED = "EndOnSceneChanged";
    public const string END_ON_FIXTURE_PLACE = "EndOnFixturePlace";
    public const string END_ON_COLLECT = "EndOnCollect";
    public const string END_ON_HERO_PLACE = "EndOnHeroPlace";
    public const string END_ON_FIXTURE_UPGRADE = "EndOnFixtureUpgrade";
    public const string END_ON_FIXTURE_SELECTED = "EndOnFixtureSelected";
    public const string END_ON_RECRUITED_HERO = "EndOnRecruitedHero";
    public const string FORCE_NEXT_RUSH = "ForceNextRush";

    // Skip targets
    public const string SKIP_TIMER_COMPLETE = "TimerComplete";
    public const string SKIP_COLLECT = "Collect";
    public const string SKIP_FIXTURE_SELECT = "FixtureSelected";


    public UIHookElement[] UIHooks;

    public UIHookComponent()
    { }

    
    /// <summary>
    /// Hooks are built before base initialization. With no UIHooks key the array is not assigned.
    /// </summary>
    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        if (componentData == null)
        {
            GameLog.fatal("WTF " + entityName);
        }

        if (componentData.ContainsKey("UIHooks"))
        {
            List<object> hooks = componentData["UIHooks"] as List<object>;
            UIHooks = new UIHookElement[hooks.Count];
            for (int i = 0; i < hooks.Count; i++)
            {
                UIHooks[i] = new UIHookElement();
                UIHooks[i].Initialize(hooks[i] as Dictionary<string,object>);
            }
        }
        
        base.InitializeComponent(entityName, componentData);
    }
}

[Serializable]
public class UIHookElement
{
    public string HookType;         // What UI is being hooked up.
    public string HookTarget;       // What should happen to that UI 

    public string HookSkipType;    // What can force the tutorial to advance
    public string HookSkipTarget;  // What target should this apply to.. ( ie timeout to timeoute the server completion)
    public double HookDelay;        // How long does the tutorial take to advance from a skip condition
    
    public int HookNumClicks;       // How many clicks until the tutorial advances if it's clicking it
    public int HookYOffset;         // how far off the YPos should this be
    public int HookArrowOrientation;// pointing where?

    public UIHookElement() { }

    /// <summary>
    /// Copies config values onto members whose names match the keys exactly. Keys with no matching
    /// member are ignored, absent keys leave defaults, and only values passing isPrimitive are
    /// copied.
    /// </summary>
    public void Initialize(Dictionary<string,object> elementData)
    {
        foreach (System.Reflection.PropertyInfo prop in this.GetType().GetProperties())
        {
            if(prop.CanWrite) {
                if(elementData.ContainsKey(prop.Name) && elementData[prop.Name].isPrimitive() ) {
                    prop.SetValue(this, elementData[prop.Name], null);
                }
            }
        }

        foreach(var field in this.GetType().GetFields()){
            if(elementData.ContainsKey(field.Name) && elementData[field.Name].isPrimitive())
            {
                // No conversion happens here, so the config value must suit the field's type.
                field.SetValue(this, elementData[field.Name]);
            }
        }
    }
}
