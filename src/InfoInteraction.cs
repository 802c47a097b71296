/// <summary>
/// Opens the building's info popup, the one its InfoComponent names.
/// </summary>
public class InfoInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		return JB.Loc("interaction_info");
	}

	public override bool IsTappable
	{
		get { return true; }
	}

	public override void OnSelected()
	{
		InfoPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<InfoPopup>(((InfoComponent)this.Source).Popup, true);
		popup.Init(this.Controller.EntityId, this.Controller.EntityTemplate, this.Data);
	}
}
