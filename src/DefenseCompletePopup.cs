/*
 * Shows the end-of-defense summary: localized headings, the XP reward with a leading plus sign,
 * and a centered grid of chiclets for the given heroes. The log button closes this popup and opens
 * the gatehouse battle log with the player's DefenseHistory.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenseCompletePopup : PopupBehavior {

	public UILabel Title;
	public UILabel XpLabel;
	public UILabel HeroLabel;
	public UILabel RewardsLabel;
    public UILabel LogLabel;
    public GameObject HeroRoot;

	public void Setup(List<string> heroIds, int xpReward)
	{
		Title.text = JB.Loc("defense_complete_label");
		RewardsLabel.text = JB.Loc("rewards_label");
		HeroLabel.text = JB.Loc("heroes_label");
        LogLabel.text = JB.Loc("log_label");
		XpLabel.text = "+" + xpReward.ToString("N0");

        setupHeroes(heroIds);

        ServiceLocator.UIManager.OnPopupReady(this);
	}

    /// <summary>
    /// Lays heroes out in rows of 10, spaced 78 apart, then shifts HeroRoot to center the block.
    /// Example: 3 heroes give a width of 234 and a height of 78, so x moves by -117 + 39 = -78 and
    /// y by 39 - 39 = 0.
    /// </summary>
    protected void setupHeroes(List<string> heroIds)
    {
        const int HERO_MAX = 10;
        const int X_SPACING = 78;
        int heroIndex = 0;
        int row = 0;
        foreach (string id in heroIds)
        {
            // heroIndex / HERO_MAX is already integer division, so 12 heroes put index 11 in row
            // 1.
            row = Mathf.FloorToInt(heroIndex / HERO_MAX);
            int xIndex = heroIndex % HERO_MAX;
            AddHeroChiclet(GameState.Player.Heroes[id], new Vector3(xIndex * X_SPACING, -row * X_SPACING, 0));
            heroIndex++;
        }

        // re-center all the children around origin
        int longestRowWidth = heroIndex < HERO_MAX ? heroIndex % HERO_MAX * X_SPACING : HERO_MAX * X_SPACING;
        int totalHeight = Mathf.CeilToInt((float)heroIndex / (float)HERO_MAX) * X_SPACING;
        Vector3 origin = HeroRoot.transform.localPosition;
        HeroRoot.transform.localPosition = new Vector3(origin.x - longestRowWidth / 2 + X_SPACING / 2, origin.y + totalHeight / 2 - X_SPACING / 2, 0);
    }

    protected HeroChiclet AddHeroChiclet(EntityPersistentData heroData, Vector3 pos)
    {
        GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");

        HeroChiclet chiclet = go.GetComponent<HeroChiclet>();
        chiclet.Init(heroData);

        HeroRoot.AddChild(go);
        go.transform.localPosition = pos;
		go.transform.localScale = new Vector3(.7f, .7f, 1f);

        return go.GetComponent<HeroChiclet>();
    }

    public void OnLog()
    {
        Close();
        BattleLogPopup battle = ServiceLocator.UIManager.OpenPopupImmediate<BattleLogPopup>("GatehouseLogPopup");
        battle.Setup(GameState.Player.DefenseHistory);
    }
}
