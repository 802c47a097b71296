/// <summary>
/// A popup that staffs slots with heroes through QuestHeroSelectPopup.
/// </summary>
public interface IHeroSelectInterface
{
	void AssignHero(string heroId, int index, QuestHeroSelectItem item);
	bool CanAssignMore();
	string[] CurrentSelectedHeroes();
	HeroSelectIconType GetHeroSelectIconType();
	void OnHeroSelectClosed();
}
