/// <summary>
/// A hero walking the town: its name and level; a tap opens the hero's details.
/// </summary>
public class RigInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		return this.Data.GetNameLabel() + " " + this.Data.GetLevelLabel();
	}

	public override bool IsTappable
	{
		get { return true; }
	}

	public override void OnSelected()
	{
		((RigComponent)this.Source).OnShowHeroDetails();
	}
}
