/*
 * A selectable hero card. SetupWithEntityTemplateId fills the portrait, class name and description
 * from the template's stats and remembers the parent popup. SelectHero then gives the stored id to
 * the player and closes that parent, so setup must come first.
 */
using UnityEngine;

public class FTUEHeroSelectItem : MonoBehaviour
{
	public HeroPortrait HeroPortrait;
	public UILabel ClassName;
	public UILabel Description;

	protected string EntityTemplateId;
	protected FTUEHeroSelectPopup Parent;
	
	public void SetupWithEntityTemplateId(string entityTemplateId, FTUEHeroSelectPopup parent)
	{
		EntityTemplateId = entityTemplateId;
		Parent = parent;
		
		GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);
		
		StatisticsComponent stats = entityTemplate.GetComponent<StatisticsComponent>();
		
		HeroPortrait.InitWithStatsComp(stats, true);
				
		// Localization keys are built from the class, for example "Fighter" gives "Fighter_name"
		// and "Fighter_desc".
		ClassName.text = JB.Loc(stats.Class + "_name");
		Description.text = JB.Loc(stats.Class + "_desc");		
	}
	
	public void SelectHero()
	{
		GameState.Player.PickFTUEHero(EntityTemplateId);
		Parent.Close();
	}
}
