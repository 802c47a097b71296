/// <summary>
/// A hero walking the town: its name and level.
/// </summary>
public class RigInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		return this.Data.GetNameLabel() + " " + this.Data.GetLevelLabel();
	}
}
