/// <summary>
/// Debris: its entry clears it from the town, spending what the "Excavate" requirements ask.
/// </summary>
public class ExcavateInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		return JB.Loc("interaction_excavate");
	}

	public override bool IsTappable
	{
		get { return true; }
	}

	/// <summary>
	/// Short of a requirement, an error flyup names what is missing and nothing is spent.
	/// </summary>
	public override void OnSelected()
	{
		RequirementCollection reqs = ((ExcavateComponent)this.Source).ExcavateRequirements;
		if (!reqs.Check("Excavate").Success)
		{
			ServiceLocator.UIManager.ShowFlyupText(reqs.GetLocalizedMessage("Excavate"), FlyupTextBehavior.ERROR);
			return;
		}
		reqs.Process("Excavate");
		GameState.Map.Fixtures.Remove(this.Controller.EntityId);
		new ExcavateTransaction(this.Controller.EntityId, reqs.GetConsumeAmounts("Excavate")).queue();
		MapScene scene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		if (scene != null)
		{
			scene.DeselectActiveFixture();
			scene.RefreshAllInteractions();
		}
		MapScene.SyncTownHUD();
	}
}
