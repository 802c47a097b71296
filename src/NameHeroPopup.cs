/*
 * Lets the player name a newly recruited hero. Setup fills the input with a random full name that
 * matches the sex on the hero template's StatisticsComponent, then selects the field. OK stores
 * the typed name on the hero's stats and sends it with the building id to the recruitment manager.
 * It then refreshes the parent recruit popup and closes.
 */
using UnityEngine;

public class NameHeroPopup : PopupBehavior
{
    protected RecruitSuccessPopup Parent;
    protected string BuildingId;
    protected EntityPersistentData Hero;

    public UILabel FailText;
    public UIInput NameField;

    public void Setup(string buildingId, EntityPersistentData heroData, RecruitSuccessPopup parentPopup)
    {
        Parent = parentPopup;
        BuildingId = buildingId;
        Hero = heroData;

        GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName (Hero.EntityTemplateId);
        GameObject nameComp = ServiceLocator.EntityTemplates.getEntityTemplateByName ("e_character_names");
        // The "e_character_names" template holds the HeroNamingComponent that supplies names.
        string name = nameComp.GetComponent<HeroNamingComponent> ().GetRandomFullName (template.GetComponent<StatisticsComponent> ().Sex);
        NameField.value = name;
        NameField.selected = true;

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    protected void nameHero()
    {
        Hero.Stats.CustomName = NameField.value;
        ServiceLocator.RecruitmentManager.NameHero(BuildingId, Hero.EntityId, Hero.Stats.CustomName);
    }

    public void OnOkClick()
    {
        // An empty name is ignored and the popup stays open. A null value does not match
        // string.Empty and so passes this check.
        if (NameField.value == string.Empty)
        {
            return;
        }

        nameHero();

        Parent.Refresh();
        Close();
    }

    public override bool IsLockedPopup()
    {
        return true;
    }
}
