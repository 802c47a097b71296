/// <summary>
/// What a gear item's recipe asks for, beside its GearStatsPanel; Craft spends the recipe for one
/// item and the stats panel shows the new stock.
/// </summary>
public class GearRecipePanel : PopupBehavior
{
	public UILabel RecipeLabel;

	protected string etId;
	protected GearStatsPanel parent;

	public void Init(string entityTemplateId, GearStatsPanel parent)
	{
		this.etId = entityTemplateId;
		this.parent = parent;
		ItemComponent item = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId).GetComponent<ItemComponent>();
		// Every ingredient of the recipe, whether the player holds it or not.
		System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
		foreach (Requirement req in item.Requirements.GetRequirementSetByName("Recipe").Requirements)
		{
			lines.Add(req.GetLocalizedString());
		}
		this.RecipeLabel.text = string.Join("\n", lines.ToArray());
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void OnCraftClick()
	{
		if (!ServiceLocator.GearManager.CraftGear(this.etId))
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_craft_gear"), FlyupTextBehavior.ERROR, "FlyupText");
			return;
		}
		this.Close();
		this.parent.UpdateStockLabeling();
		MapScene.SyncTownHUD();
	}
}
