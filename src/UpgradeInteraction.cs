using System.Collections.Generic;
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

	// While it runs, a cancellable upgrade offers to cancel it.
	public override void OnSelected()
	{
		if (!this.Controller.IsUpgrading())
		{
			this.StartUpgrade();
		}
		else if (this.Upgrade.Cancellable)
		{
			ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true).Setup(JB.Loc("upgrade_cancel_title"), JB.Loc("upgrade_cancel_body"), JB.Loc("upgrade_cancel_button"), this, "CancelUpgrade");
		}
	}

	/// <summary>
	/// Stops the upgrade; the component refunds part of its cost, here and on the server.
	/// </summary>
	public void CancelUpgrade()
	{
		double coin = GameState.Player.GetResourceValue("e_resource_coin");
		double materials = GameState.Player.GetResourceValue("e_resource_upgradematerials");
		this.Upgrade.CancelUpgrade(this.Data.Upgrade);
		new CancelUpgradeTransaction(this.Data.EntityId, GameState.Player.GetResourceValue("e_resource_coin") - coin, GameState.Player.GetResourceValue("e_resource_upgradematerials") - materials).queue();
		this.Controller.RefreshChildInteractions();
		MapScene.SyncTownHUD();
	}

	/// <summary>
	/// Short of a resource, the out-of-resource popup offers the missing amounts for gems (with no
	/// free builder, also a rush of the upgrade that ends first) and starts the upgrade after;
	/// short of only a builder or another requirement, an error flyup names it.
	/// </summary>
	public void StartUpgrade()
	{
		if (this.Controller.IsUpgrading() || string.IsNullOrEmpty(this.Upgrade.UpgradeEntityTemplateId))
		{
			return;
		}
		RequirementCollection reqs = this.Upgrade.UpgradeRequirements;
		Dictionary<string, int> deltas = reqs.GetConsumeDeltas("Upgrade", null);
		bool noBuilder = GameState.Map.CurrentlyUpgradingCount >= GameState.Player.GetResourceValue("e_resource_builders");
		if (deltas.Count > 0)
		{
			ServiceLocator.UIManager.ShowOutOfResource(deltas, "building", this.Controller.EntityTemplateId, this, "StartUpgrade", null, true, noBuilder);
			return;
		}
		if (noBuilder || !reqs.Check("Upgrade").Success)
		{
			ServiceLocator.UIManager.ShowFlyupText(noBuilder ? JB.Loc("upgrade_no_builder") : reqs.GetLocalizedMessage("Upgrade"), FlyupTextBehavior.ERROR);
			return;
		}
		reqs.Process("Upgrade");
		EntityPersistentData data = this.Data;
		if (data.Upgrade == null)
		{
			data.Upgrade = new UpgradeData { UpgradeLevel = 1, Data = data };
		}
		data.Upgrade.UpgradeCompleteTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0 + this.Upgrade.UpgradeTime;
		new StartUpgradeTransaction(data.EntityId, reqs.GetConsumeAmounts("Upgrade"), data.Upgrade.UpgradeCompleteTime).queue();
		this.Controller.RefreshChildInteractions();
		MapScene.SyncTownHUD();
	}

	/// <summary>
	/// The building becomes its next template, one level up; a rush has paid gemCost for it.
	/// </summary>
	public void CompleteUpgrade(int gemCost = 0)
	{
		EntityPersistentData data = this.Data;
		data.EntityTemplateId = this.Upgrade.UpgradeEntityTemplateId;
		data.Upgrade.UpgradeLevel++;
		data.Upgrade.UpgradeCompleteTime = 0;
		GameState.Map.Fixtures[data.EntityId] = data;
		new CompleteUpgradeTransaction(data.EntityId, data.EntityTemplateId, gemCost).queue();
		ServiceLocator.TriggerManager.HandleTrigger(ServiceLocator.EntityTemplates.getEntityTemplateByName(data.EntityTemplateId), TriggerComponent.TRIGGER_ON_UPGRADE_COMPLETE);
		MapScene scene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		if (scene != null)
		{
			scene.RefreshAllInteractions();
		}
		MapScene.SyncTownHUD();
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
