using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A combat action of a trait or hero (the combat's sequences live in
/// ../CombatActionComponent.cs): its order among a trait's actions, the attribute it uses,
/// whether it is the hero's ability, its tile range, how long it keeps its user busy, and its
/// named event sequences ("OnActivate" runs when the action is used).
/// </summary>
public class CombatActionComponent : BaseComponent
{
	public const string EVENT_ACTIVATE = "OnActivate";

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
		return name != null && this.Events.ContainsKey(name) ? this.Events[name] : null;
	}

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
