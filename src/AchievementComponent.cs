using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents an achievement for the component model.
/// </summary>
public class AchievementComponent : BaseComponent {

	public Requirement Task;
	public RequirementCollection Requirements;

	public List<Grant> Grants;
	protected string nextInChain = null;

	public string GPGSId = null;

	public AchievementComponent() 
	{

	}

	/// <summary>
	/// Requirements are copied into a fresh list and wrapped under the same key before
	/// initializing; each entry of Grants becomes a Grant.
	/// </summary>
	public override void InitializeComponent(string entityName, Dictionary<string,object> componentData) {
		if (componentData.ContainsKey ("Requirements")) {
			string key = "Requirements";
			Requirements = new RequirementCollection ();
			List<object> reqs = new List<object> ();
			var re = componentData ["Requirements"] as List<object>;
			if (re != null) {
				foreach (var item in re) {
					reqs.Add (item);
				}
				object val = reqs;
				var data = new Dictionary<string,object> ();
				data.Add (key, val);
				Requirements.Initialize (data);
			}
		}
		
		if (componentData.ContainsKey ("Task")) {
			var taskdata = componentData ["Task"] as Dictionary<string, object>;
			Task = Requirement.Create (taskdata);
		}
		
		if (componentData.ContainsKey ("Grants")) {
			Grants = (componentData ["Grants"] as List<object>).ConvertAll (grant => Grant.FromData (grant as Dictionary<string, object>));
		}
		base.InitializeComponent (entityName, componentData);
	}

	public string FriendlyName
	{
		get { return this.gameObject.GetFriendlyName();}
	}

	public string Description
	{
		get { return this.gameObject.GetAchievementDescription ();}

	}

	//returns true if the requirements currently match up for the player
	public bool IsVisible
	{
		get {
			var visStatus = true;
			// Throws if no requirement set named "Visible" exists; all its requirements must pass.
			var vis = this.Requirements.GetRequirementSetByName("Visible");
            foreach (var r in vis.Requirements)
            {
				if (!r.Check()) {
                    visStatus = false;
                }
            }
	

			return visStatus;
		}
	}
	
	//returns true if the task requirements have been met
	public bool IsComplete
	{
		get { return this.Task.Check(); }
	}
	
	//returns a string describing the task within the context of the player, e.g. 
	//10/50 enemies defeated
	public string RequirementDescription
	{
		get {
			var value = string.Empty;

			double val;
			switch(this.Task.Type)
			{
			case "AchievementRequirement":
				val = GameState.Player.GetPlayerHistoryValue(this.Task.CounterName);
				break;
			case "ResourceRequirement":
				val = GameState.Player.GetResourceValue(this.Task.CounterName);
				break;
			default:
				val = 0;
				break;
			}
			
			// Progress is capped at the target, e.g. 60 of 50 shows "50/50".
			val = Math.Min(val, this.Task.Value);

			value = val.ToString() + "/" + this.Task.Value.ToString();
			return value;
		}
	}
	
	//returns a float between 0 and 1 representing %complete,
	//where 1 means the task is completed as represented by PercentComplete
	public float PercentComplete
	{
		get {

			var pc = 0.0f;
			double val;
			switch(this.Task.Type)
			{
			case "AchievementRequirement":
				val = GameState.Player.GetPlayerHistoryValue(this.Task.CounterName);
				break;
			case "ResourceRequirement":
				val = GameState.Player.GetResourceValue(this.Task.CounterName);
				break;
			default:
				val = 0;
				break;
			}
			
			val = Math.Min(val, this.Task.Value);
			// A target of 0 gives NaN or infinity; otherwise 10 of 50 gives 0.2.
			pc = (float)((double)val / this.Task.Value);
			return pc;
		}
	}
	
	//returns a string describing the item or items reward for this achievement
	public string RewardDescription
	{
		get { 
			string desc = string.Empty;

			// Only the last grant's value is kept; without a Grants entry in the data this throws.
			foreach(var grant in this.Grants) {
				desc = grant.Value.ToString();
			}
			
			return desc; 
		}
	}

	public string LocalizedFriendlyName {
		get {
			//We have to localize a custom_name friendlyname
			var fn = FriendlyName;
			// Drops everything from the last underscore, e.g. "slayer_custom" becomes "slayer"
			// before lookup.
			var cut = fn.LastIndexOf('_');
			if (cut >= 0) {
				fn = fn.Substring(0,cut);
			}
			return JB.Loc(fn,"Achievements");
		}
	}
}
