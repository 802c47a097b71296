using UnityEngine;

/// <summary>
/// The name and level plate shown over a defending hero before a PvP fight.
/// </summary>
public class HeroPVPPick : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel LevelLabel;

	public void Init(EntityPersistentData heroData)
	{
		this.NameLabel.text = heroData.GetNameLabel();
		this.LevelLabel.text = heroData.GetLevelLabel();
	}
}
