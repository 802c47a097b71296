/*
 * Loads an event's requirements, actions and rewards from configuration. Each action or reward
 * keeps its field defaults for any key its dictionary lacks, and Actions or Rewards stays null
 * when its list is absent.
 */
using System;
using System.Collections.Generic;

public class EventComponent : BaseComponent
{
    public string Resource;
    public EventAction[] Actions;
    public RequirementCollection Requirements;
    public EventReward[] Rewards;
    public string LTOPackage;
    public string ChaseEntity;
    public string DeepLink;
    public string EventTitleOverride;
    public string DescribeTextOverride;
    public string DescribeSubTextOverride;
    public string PrizeBannerLabel;
    public string DeepLinkTextOverride;
    public string DeepLinkIconName;
    public int EventEndTime;
    public int EventRewardTime;

    public EventComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        this.Requirements = new RequirementCollection();
        if (componentData.ContainsKey("Requirements"))
        {
            this.Requirements.Initialize(componentData["Requirements"] as Dictionary<string, object>);
        }
        if (componentData.ContainsKey("Actions"))
        {
            List<object> actionsList = componentData["Actions"] as List<object>;
            this.Actions = new EventAction[actionsList.Count];
            for (int index = 0; index < actionsList.Count; index++)
            {
                EventAction eventAction = new EventAction();
                Dictionary<string, object> actionDictionary = actionsList[index] as Dictionary<string, object>;
                if (actionDictionary.ContainsKey("Type"))
                {
                    eventAction.Type = actionDictionary["Type"].ToString();
                }
                if (actionDictionary.ContainsKey("Key"))
                {
                    eventAction.Key = actionDictionary["Key"].ToString();
                }
                if (actionDictionary.ContainsKey("Source"))
                {
                    eventAction.Source = actionDictionary["Source"].ToString();
                }
                if (actionDictionary.ContainsKey("Multiplier"))
                {
                    eventAction.Multiplier = Convert.ToInt32(actionDictionary["Multiplier"]);
                }
                this.Actions[index] = eventAction;
            }
        }
        if (componentData.ContainsKey("Rewards"))
        {
            List<object> rewardsList = componentData["Rewards"] as List<object>;
            this.Rewards = new EventReward[rewardsList.Count];
            for (int index = 0; index < rewardsList.Count; index++)
            {
                EventReward eventReward = new EventReward();
                Dictionary<string, object> rewardDictionary = rewardsList[index] as Dictionary<string, object>;
                if (rewardDictionary.ContainsKey("LootTable"))
                {
                    eventReward.LootTable = rewardDictionary["LootTable"].ToString();
                }
                if (rewardDictionary.ContainsKey("Start"))
                {
                    eventReward.Start = Convert.ToInt32(rewardDictionary["Start"]);
                }
                if (rewardDictionary.ContainsKey("End"))
                {
                    eventReward.End = Convert.ToInt32(rewardDictionary["End"]);
                }
                this.Rewards[index] = eventReward;
            }
        }
        base.InitializeComponent(entityName, componentData);
    }
}
