using UnityEngine;

/// <summary>
/// A building's info: its name, level and one capacity line that each kind of building fills
/// (barracks slots, cauldron rate, coin-vault capacity). Subclasses fill Capacity after Init and
/// then report the popup ready; a plain InfoPopup reports ready itself.
/// </summary>
public class InfoPopup : PopupBehavior
{
	public UILabel Title;
	public UILabel Level;
	public UILabel Capacity;

	protected string entityId;
	protected double currentValue;
	protected int capacityValue;

	public virtual void Init(string entityId, GameObject entityTemplate, EntityPersistentData persistentData)
	{
		this.entityId = entityId;
		string templateId = entityTemplate.GetEntityTemplateId();
		this.Title.text = JB.HasKey(templateId, "Buildings") ? JB.Loc(templateId, "Buildings") : JB.GetEntityFriendlyName(templateId);
		int level = persistentData != null && persistentData.Upgrade != null ? persistentData.Upgrade.UpgradeLevel : 1;
		this.Level.text = JB.LocWithParams("building_level_label", Hash.Create("level", level.ToString()));
		this.Capacity.text = string.Empty;
		if (this.GetType() == typeof(InfoPopup))
		{
			ServiceLocator.UIManager.OnPopupReady(this);
		}
	}
}
