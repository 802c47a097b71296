/*
 * Shows two heroes side by side and offers two ways out: reopening the recruitment popup with the
 * same interaction controller, or restarting recruitment of those same two heroes at once. Init
 * must run before either click handler, because both rely on the controller and hero ids it
 * stores.
 */
using UnityEngine;

public class RecruitAgainPopup : PopupBehavior
{
	public GameObject Hero1RootGO;
	public GameObject Hero2RootGO;
	protected InteractionController ic;
	protected string hero1;
	protected string hero2;
	
	public void Init( InteractionController controller, string hero1, string hero2 )
	{
		ic = controller;
		this.hero1 = hero1;
		this.hero2 = hero2;
		
		GameObject heroChiclet = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
		heroChiclet.GetComponent<HeroChiclet>().Init(hero1);
		Hero1RootGO.AddChild(heroChiclet);
		heroChiclet.transform.localPosition = Vector3.zero;
		heroChiclet.transform.localScale = Vector3.one;
		
		GameObject heroChiclet2 = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
		heroChiclet2.GetComponent<HeroChiclet>().Init(hero2);
		Hero2RootGO.AddChild(heroChiclet2);
		heroChiclet2.transform.localPosition = Vector3.zero;
		heroChiclet2.transform.localScale = Vector3.one;
		
		ServiceLocator.UIManager.OnPopupReady(this);
	}
	
	public void OnOpenPortalClicked()
	{
		// The recruitment popup is opened and set up with the stored controller before this popup
		// closes.
		RecruitmentPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<RecruitmentPopup>("BuildingRecruitPopup", true, false);
		popup.Setup(ic);
		Close();
	}

	public void OnRecruitAgainClicked()
	{
		ServiceLocator.SoundManager.PlayClip("GM_Portal_Activated_01");
		// The ids keep the order given to Init, so hero1 comes first.
		string[] heroes = new string[] {hero1, hero2 };
		ServiceLocator.RecruitmentManager.StartRecruiting(ic, heroes);
		// The refresh comes after StartRecruiting so that it sees the recruitment just started.
		ic.RefreshChildInteractions();
		Close();
	}
}
