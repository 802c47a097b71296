using UnityEngine;

/// <summary>
/// Starts the building's upgrade to its next template (spending what the "Upgrade" requirements
/// ask), shows the time left while it runs and finishes it when the time is up.
/// </summary>
public class UpgradeInteraction : BaseInteraction
{
	private UpgradeComponent Upgrade
	{
		get { return (UpgradeComponent)this.Source; }
	}

	public override string GetEntryText()
	{
		if (this.Controller.IsUpgrading())
		{
			double left = this.Data.Upgrade.UpgradeCompleteTime - ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
			return JB.LocWithParams("interaction_upgrading", Hash.Create("time", ServiceLocator.time.SecondsToDhmsFormat(left)));
		}
		return string.IsNullOrEmpty(this.Upgrade.UpgradeEntityTemplateId) ? null : JB.Loc("interaction_upgrade");
	}

	public override bool IsTappable
	{
		get { return true; }
	}

	public override void OnSelected()
	{
		this.StartUpgrade();
	}

	/// <summary>
	/// Short of a requirement, an error flyup names what is missing and nothing is spent.
	/// </summary>
	public void StartUpgrade()
	{
		if (this.Controller.IsUpgrading() || string.IsNullOrEmpty(this.Upgrade.UpgradeEntityTemplateId))
		{
			return;
		}
		RequirementCollection reqs = this.Upgrade.UpgradeRequirements;
		if (!reqs.Check("Upgrade").Success)
		{
			ServiceLocator.UIManager.ShowFlyupText(reqs.GetLocalizedMessage("Upgrade"), FlyupTextBehavior.ERROR);
			return;
		}
		reqs.Process("Upgrade");
		EntityPersistentData data = this.Data;
		if (data.Upgrade == null)
		{
			data.Upgrade = new UpgradeData { UpgradeLevel = 1, Data = data };
		}
		data.Upgrade.UpgradeCompleteTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0 + this.Upgrade.UpgradeTime;
		this.Controller.RefreshChildInteractions();
	}

	/// <summary>
	/// The building becomes its next template, one level up.
	/// </summary>
	public void CompleteUpgrade()
	{
		EntityPersistentData data = this.Data;
		data.EntityTemplateId = this.Upgrade.UpgradeEntityTemplateId;
		data.Upgrade.UpgradeLevel++;
		data.Upgrade.UpgradeCompleteTime = 0;
		GameState.Map.Fixtures[data.EntityId] = data;
		ServiceLocator.TriggerManager.HandleTrigger(ServiceLocator.EntityTemplates.getEntityTemplateByName(data.EntityTemplateId), TriggerComponent.TRIGGER_ON_UPGRADE_COMPLETE);
		MapScene scene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		if (scene != null)
		{
			scene.RefreshAllInteractions();
		}
	}

	private void Update()
	{
		EntityPersistentData data = this.Data;
		if (data != null && data.Upgrade != null && data.Upgrade.UpgradeCompleteTime > 0 && !data.Upgrade.IsUpgrading())
		{
			this.CompleteUpgrade();
		}
		else if (this.Controller.IsSelected)
		{
			this.UpdateInteraction();
		}
	}
}
