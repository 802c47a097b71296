/*
 * Describes a daily message and decides when it should pop up on its own. A player flag for each
 * template stores the last pop time in seconds. RecordImpression writes that flag locally and
 * queues a transaction to save it, and ShouldAutoPop compares it with the current game time.
 */
using System;
using System.Collections.Generic;

public class DailyMessageComponent : BaseComponent
{
    public string Title;
    public string ButtonText;
    public string BodyText;
    public string ColorScheme;
    public string Action;
    public string Asset;
    public string ActionParameter;
    public bool ShowExpiresTime;
    public double StartTime;
    public double EndTime;
    /// <summary>
    /// Any value at or below zero, including the default -1, turns auto popup off in both methods.
    /// </summary>
    public int AutoPopupRepeatHours = -1;

    public DailyMessageComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);
    }

    public bool ShouldAutoPop()
    {
        if (this.AutoPopupRepeatHours <= 0)
        {
            return false;
        }
        int lastPop = (int)GameState.Player.GetFlagValue(this.GetEntityTemplateId() + "_autopop");
        int currentLocalTime = (int)(ServiceLocator.time.gameTime / 1000.0);
        // Integer division rounds the hours down: 7199 seconds counts as 1 hour, so a 2 hour
        // repeat pops only once 7200 seconds have passed.
        int durationSinceLastPopHours = (currentLocalTime - lastPop) / 3600;
        return durationSinceLastPopHours >= this.AutoPopupRepeatHours;
    }

    public void RecordImpression()
    {
        if (this.AutoPopupRepeatHours <= 0)
        {
            return;
        }
        string flag = this.GetEntityTemplateId() + "_autopop";
        int currentLocalTime = (int)(ServiceLocator.time.gameTime / 1000.0);
        GameState.Player.setFlag(flag, currentLocalTime);
        new SetPlayerValueTransaction(flag, currentLocalTime, true).queue();
    }
}
