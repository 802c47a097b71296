using UnityEngine;

/// <summary>
/// The hero a recruitment building has just brought in, with the button to name it.
/// </summary>
public class RecruitSuccessPopup : PopupBehavior
{
	public UILabel NameLabel;
	public UILabel LevelLabel;

	protected string buildingId;
	protected EntityPersistentData hero;

	public void Setup(string buildingId, EntityPersistentData heroData)
	{
		this.buildingId = buildingId;
		this.hero = heroData;
		this.Refresh();
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public virtual void Refresh()
	{
		this.NameLabel.text = this.hero.GetNameLabel();
		this.LevelLabel.text = this.hero.GetLevelLabel();
	}

	public void OnNameClick()
	{
		NameHeroPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<NameHeroPopup>("NameHeroPopup", true);
		popup.Setup(this.buildingId, this.hero, this);
	}
}
