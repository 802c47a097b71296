using UnityEngine;

/// <summary>
/// A hero at its training building: its name, level and the level it should reach. On close the
/// callback hears whether the hero reached that level.
/// </summary>
public class TrainingPopup : PopupBehavior
{
	public static TrainingPopup Instance;

	public UILabel TitleLabel;
	public UILabel HeroLabel;
	public UILabel TargetLabel;

	public OnTrainingCloseCallback TrainingClosedCallback;

	protected string heroId;
	protected int targetLevel;

	public void ShowBuilding(string buildingEtId, string heroEntityId, int level)
	{
		this.heroId = heroEntityId;
		this.targetLevel = level;
		EntityPersistentData hero = GameState.Player.Heroes[heroEntityId];
		this.TitleLabel.text = JB.GetEntityFriendlyName(buildingEtId);
		this.HeroLabel.text = hero.GetNameLabel() + " - " + hero.GetLevelLabel();
		this.TargetLabel.text = level > 0 ? JB.LocWithParams("level_label", Hash.Create("level", level.ToString())) : string.Empty;
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public override void Close()
	{
		if (this.TrainingClosedCallback != null)
		{
			EntityPersistentData hero;
			GameState.Player.Heroes.TryGetValue(this.heroId, out hero);
			this.TrainingClosedCallback(hero != null && hero.Stats.Level >= this.targetLevel);
		}
		if (Instance == this)
		{
			Instance = null;
		}
		base.Close();
	}
}
