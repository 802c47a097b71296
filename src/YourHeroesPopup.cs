/*
 * Lists the player's heroes in a scrolling grid, optionally filtered by primary attribute, and
 * below a divider lists recruitable classes the player owns no hero of. Each filter method empties
 * the owned grid, collects matching heroes and hands them to RenderHeroes, which sorts them and
 * adds one HeroPanel each. It then rebuilds the not-owned grid with the same filter, and
 * RefreshScrollPanel lays out both grids and places the divider between them. Panels holds the
 * owned panels and is read by RefreshPanels and GetDisplayedHeroes, so a filter must run before
 * either of them. OnOpen shows all heroes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class YourHeroesPopup : PopupBehavior
{
	public UIGrid ScrollPanel;
	public UIGrid NotOwnedPanel;
	public GameObject Divider;
	public GameObject ScrollRoot;
	public UILabel ScreenNameLabel;
	
	/// <summary>
	/// Each filter method replaces this with a new list before adding panels.
	/// </summary>
	protected List<HeroPanel> Panels; //so we can animate them sequentially
	protected List<HeroPanel> NotOwnedPanels;
	
	protected bool showAllHeroes = false;

	public void Init()
	{
		RefocusOnBuilding = false; // fix an issue where this popup would behave differently from most others
		ServiceLocator.UIManager.OnPopupReady(this);
	}
	
	public override void OnOpen()
	{
		// The grid is filled before the fade starts, so ScrollRoot fades in with its content
		// already in place.
		FilterAll();
		TweenUtil.FadeIn(ScrollRoot, .25f);
	}
	
	public void ShowYourHeroes()
	{
		showAllHeroes = false;
	}
	
	public void ShowAllHeroes()
	{
		showAllHeroes = true;
	}
	
	public void FilterStrength()
	{
		Panels = new List<HeroPanel>();
		// Panels is reset first and the old children are destroyed before new ones are added, so
		// the list never holds destroyed panels.
		foreach ( Transform child in ScrollPanel.GetChildList() )
		{
			ScrollPanel.RemoveChild(child);
			DestroyImmediate(child.gameObject); //slightly faster than Destroy()
		}
		
		List<EntityPersistentData> heroes = new List<EntityPersistentData>();
		// A hero is kept only when its template's primary attribute is exactly "Strength"; the
		// string comparison is case-sensitive.
		foreach ( KeyValuePair<string,EntityPersistentData> itr in GameState.Player.Heroes )
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName( itr.Value.EntityTemplateId, false );
			if(template.GetComponent<StatisticsComponent>().PrimaryAttribute == "Strength")
			{
				heroes.Add(itr.Value);
			}
		}
		
		RenderHeroes(heroes);
		// The same attribute string is passed on, so the not-owned list matches the owned filter.
		ShowUnownedHeroes("Strength");
		RefreshScrollPanel();
	}
	
	public void FilterIntellect()
	{
		Panels = new List<HeroPanel>();
		foreach ( Transform child in ScrollPanel.GetChildList() )
		{
			ScrollPanel.RemoveChild(child);
			DestroyImmediate(child.gameObject); //slightly faster than Destroy()
		}
		
		List<EntityPersistentData> heroes = new List<EntityPersistentData>();
		foreach ( KeyValuePair<string,EntityPersistentData> itr in GameState.Player.Heroes )
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName( itr.Value.EntityTemplateId, false );
			if(template.GetComponent<StatisticsComponent>().PrimaryAttribute == "Intellect")
			{
				heroes.Add(itr.Value);
			}
		}
		
		RenderHeroes(heroes);
		ShowUnownedHeroes("Intellect");
		RefreshScrollPanel();
	}
	
	public void RenderHeroes(List<EntityPersistentData> heroes)
	{
		// The sort works in place on the caller's list, so panels are added in Util.HeroSort
		// order.
		heroes.Sort( Util.HeroSort );
		foreach (EntityPersistentData itr in heroes)
		{
			AddHeroPanel(itr.EntityTemplateId, itr.EntityId);
		}
	}
	
	public void FilterAgility()
	{
		Panels = new List<HeroPanel>();
		foreach ( Transform child in ScrollPanel.GetChildList() )
		{
			ScrollPanel.RemoveChild(child);
			DestroyImmediate(child.gameObject); //slightly faster than Destroy()
		}
		
		List<EntityPersistentData> heroes = new List<EntityPersistentData>();
		foreach ( KeyValuePair<string,EntityPersistentData> itr in GameState.Player.Heroes )
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName( itr.Value.EntityTemplateId, false );
			if(template.GetComponent<StatisticsComponent>().PrimaryAttribute == "Agility")
			{
				heroes.Add(itr.Value);
			}
		}
		
		RenderHeroes(heroes);
		ShowUnownedHeroes("Agility");
		RefreshScrollPanel();
	}
	
	public void FilterAll()
	{
		Panels = new List<HeroPanel>();
		foreach ( Transform child in ScrollPanel.GetChildList() )
		{
			ScrollPanel.RemoveChild(child);
			DestroyImmediate(child.gameObject); //slightly faster than Destroy()
		}
		List<EntityPersistentData> heroes = new List<EntityPersistentData>();
		foreach ( KeyValuePair<string,EntityPersistentData> itr in GameState.Player.Heroes )
		{
			heroes.Add(itr.Value);
		}
		RenderHeroes(heroes);
		// "all" is the value ShowUnownedHeroes treats as no attribute filter.
		ShowUnownedHeroes("all");
		RefreshScrollPanel();
	}
	
	protected void AddHeroPanel(string etId, string entityId)
	{
		GameObject panel = ServiceLocator.ResourceCache.FetchPrefabFromDisk( "HeroPanel" );
		// Dragging on a panel is passed to the UIScrollView on the grid's parent, so the list
		// scrolls under the finger.
		panel.GetComponent<UIDragScrollView>().scrollView = ScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
		panel.GetComponent<HeroPanel>().Init( entityId, this );
		panel.name = etId;
		ScrollPanel.AddChild(panel.transform);
		panel.transform.localScale = Vector3.one;
		Panels.Add( panel.GetComponent<HeroPanel>() );
	}
	
	protected void ShowUnownedHeroes(string filterAttribute)
	{
		// On this early return nothing is cleared, so not-owned panels from earlier calls,
		// NotOwnedPanels and the divider stay as they were.
		if(GameState.Player.GetCounterValue("e_quest_003_mq01_02_completions") == 0)
		{
			//nothing to be shown before completing tutorial quest
			return;
		}
		//cleanup previously showed panels
		HeroPanel[] panels = NotOwnedPanel.GetComponentsInChildren<HeroPanel>();
		foreach (HeroPanel panel in panels)
		{
			DestroyImmediate(panel.gameObject); //slightly faster than Destroy()
		}
		NotOwnedPanels = new List<HeroPanel>();
		//get a list of available recruitements
		List<string> recipes = MasterTuningComponent.Instance.AvailableRecipes;
		List<string> toBeShown = new List<string>();
		//filter already recruited classes
		foreach( string recipe in recipes )
		{
			bool alreadyRecruited = false;
			// A recipe's class and attribute are read from its male template; it counts as
			// recruited when any owned hero's template has the same Class.
			StatisticsComponent recipeStats = ServiceLocator.EntityTemplates.getEntityTemplateByName( recipe+"_male", false ).GetComponent<StatisticsComponent>();
			foreach ( KeyValuePair<string,EntityPersistentData> itr in GameState.Player.Heroes )
			{
				StatisticsComponent heroStats = ServiceLocator.EntityTemplates.getEntityTemplateByName( itr.Value.EntityTemplateId, false ).GetComponent<StatisticsComponent>();
				if( heroStats.Class == recipeStats.Class )
				{
					alreadyRecruited = true;
					break;
				}
			}
			//filter by primary attribute
			if( !alreadyRecruited )
			{
				if(filterAttribute=="all" || filterAttribute == recipeStats.PrimaryAttribute)
				{
					toBeShown.Add(recipe);
				}
			}
		}
		//show panels
		for( int i=0 ; i<toBeShown.Count ; i++ )
		{
			GameObject panel = ServiceLocator.ResourceCache.FetchPrefabFromDisk( "HeroRecipePanel" );
			panel.GetComponent<UIDragScrollView>().scrollView = NotOwnedPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			// Even positions use the male template and odd ones the female, so shown recipes A, B,
			// C give A_male, B_female, C_male.
			string name = toBeShown[i] + (i%2==0 ? "_male" : "_female" );
			panel.GetComponent<HeroPanel>().InitNotOwned( name, this );
			NotOwnedPanel.AddChild(panel.transform);
			panel.transform.localScale = Vector3.one;
			NotOwnedPanels.Add( panel.GetComponent<HeroPanel>() );
		}
		Divider.SetActive(true);
	}
	
	protected void RefreshScrollPanel()
	{
		// The owned grid goes back to a fixed top-left position before layout, and the divider
		// position below is measured from it.
		ScrollPanel.transform.localPosition = new Vector3(-310,240,0);
		// The scroll area draws one depth above this popup's own panel.
		ScrollPanel.transform.parent.gameObject.GetComponent<UIPanel>().depth = gameObject.GetComponent<UIPanel>().depth + 1;
		
		// numRows counts owned rows beyond the first at three panels per row: 7 panels give
		// ceil(7/3) - 1 = 2, and 0 panels give max(-1, 0) = 0.
		double numRows = Math.Max( Math.Ceiling( Panels.Count / 3.0d ) - 1, 0 );
		ScrollPanel.Reposition();
		
		// Each extra row moves the divider 200 units lower, starting 120 below the grid: with
		// numRows 2 and the grid at y 240 it lands at -400 - 120 + 240 = -280, and the not-owned
		// grid starts 130 lower at -410.
		float dividerPos = (-200)*((float)numRows)+  -120 + ScrollPanel.transform.localPosition.y;
		Divider.transform.localPosition = new Vector3(0,dividerPos,0);
		
		NotOwnedPanel.transform.localPosition = new Vector3(-310,dividerPos-130,0);
		NotOwnedPanel.Reposition();
	}
	
	public void RefreshPanels()
	{
		// Looping over a copy lets panels whose hero is no longer owned be removed from Panels
		// during the loop.
		List<HeroPanel> panels = new List<HeroPanel>(Panels);
		foreach (HeroPanel panel in panels )
		{
			if ( GameState.Player.Heroes.ContainsKey( panel.heroEntityId ) )
			{
				panel.Refresh();
			}
			else
			{
				Panels.Remove( panel );
				ScrollPanel.RemoveChild( panel.gameObject.transform );
				DestroyImmediate( panel.gameObject );
			}
		}
		RefreshScrollPanel();
	}
	
	public List<string> GetDisplayedHeroes()
	{
		// The ids come back in panel order, which is the sorted display order.
		List<string> heroIds = new List<string>();

		foreach( HeroPanel panel in Panels )
		{
			heroIds.Add( panel.heroEntityId );
		}
		return heroIds;
	}
	
	protected void ClearScrollPanel()
	{
		// Every child of the owned grid is destroyed, but Panels is left unchanged here.
		this.ScrollPanel.gameObject.DestroyAllChildren();
	}
}
