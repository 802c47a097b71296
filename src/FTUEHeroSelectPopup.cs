/*
 * A first-play hero picker that offers a male and a female hero of three classes and hides any
 * class already held by the player's initial or second hero. StartSequence turns on a flash and
 * hides the main container until EndSequence shows it and plays the flash in reverse. Init skips
 * the intro tweens and shows everything at once. Both paths run Setup, which spawns the highlight
 * prefabs and reports the popup ready. Each Pick method chooses a "player" template while no
 * initial hero exists and a "hero" template otherwise, passes it to PickFTUEHero and closes the
 * popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class FTUEHeroSelectPopup : PopupBehavior
{
	public GameObject MainContainer;
	public GameObject FlashIn;
	public GameObject FlashOut;

	public UISprite FighterBacking;
	public UISprite RogueBacking;
	public UISprite MagicianBacking;
	public UISprite GradientFade;
	
	public GameObject FighterMaleRoot;
	public GameObject FighterFemaleRoot;
	public GameObject MagicianMaleRoot;
	public GameObject MagicianFemaleRoot;
	public GameObject RogueMaleRoot;
	public GameObject RogueFemaleRoot;

	public GameObject TitleLabel;
	public GameObject DescriptionLabel;

	public GameObject[] TweenOrnaments;

	/// <summary>
	/// Setup runs while the flash is on screen, and the main container stays hidden until
	/// EndSequence.
	/// </summary>
	public void StartSequence()
	{
		FlashIn.SetActive(true);
		Setup();
		MainContainer.SetActive(false);
	}

	public void EndSequence()
	{
		MainContainer.SetActive(true);
		// Replacing the list drops any callbacks attached to the flash tween, so none of them run
		// when the reversed tween finishes.
		FlashIn.GetComponent<TweenAlpha>().onFinished = new List<EventDelegate>();
		FlashIn.GetComponent<TweenAlpha>().PlayReverse();
	}

	public void Init()
	{
		disableTweens();
		MainContainer.SetActive(true);
		Setup();
	}

	/// <summary>
	/// Stops the intro tweens and sets their end state directly (opaque white, unit scale), as if
	/// the animation had played. Init uses this.
	/// </summary>
	protected void disableTweens()
	{
		TitleLabel.GetComponent<TweenAlpha>().enabled = false;
		TitleLabel.GetComponent<UILabel>().color = new Color(1f,1f,1f,1f);
		TitleLabel.GetComponent<TweenScale>().enabled = false;
		TitleLabel.transform.localScale = Vector3.one;
		
		DescriptionLabel.GetComponent<TweenAlpha>().enabled = false;
		DescriptionLabel.GetComponent<UILabel>().color = new Color(1f,1f,1f,1f);

		for(int i=0;i<TweenOrnaments.Length;i++)
		{
			if(TweenOrnaments[i].HasComponent<TweenAlpha>()){
				TweenOrnaments[i].GetComponent<TweenAlpha>().enabled = false;
			}
			if(TweenOrnaments[i].HasComponent<TweenScale>())
			{
				TweenOrnaments[i].GetComponent<TweenScale>().enabled = false;
				TweenOrnaments[i].transform.localScale = Vector3.one;
			}
			if(TweenOrnaments[i].HasComponent<UIGradientSprite>())
			{
				TweenOrnaments[i].GetComponent<UIGradientSprite>().color = new Color(1f,1f,1f,1f);
			}
			if(TweenOrnaments[i].HasComponent<UISprite>())
			{
				TweenOrnaments[i].GetComponent<UISprite>().color = new Color(1f,1f,1f,1f);
			}
		}
	}
	
	protected void Setup()
	{
		ShowUnderlay = false;

		bool fighter = false;
		bool rogue = false;
		bool magician = false;

		// The class flags add up across both heroes. An initial Fighter and a second Rogue leave
		// only the Magician pair on offer. The hero id must be present in Player.Heroes.
		if(!string.IsNullOrEmpty(GameState.Player.InitialHero))
		{
			EntityPersistentData hero = GameState.Player.Heroes[GameState.Player.InitialHero];
			GameObject heroTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId);
			StatisticsComponent stats = heroTemplate.GetComponent<StatisticsComponent>();

			fighter = stats.Class == "Fighter";
			rogue = stats.Class == "Rogue";
			magician = stats.Class == "Magician";
		}

		if(!string.IsNullOrEmpty(GameState.Player.SecondHero))
		{
			EntityPersistentData hero = GameState.Player.Heroes[GameState.Player.SecondHero];
			GameObject heroTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId);
			StatisticsComponent stats = heroTemplate.GetComponent<StatisticsComponent>();

			fighter = fighter || stats.Class == "Fighter";
			rogue = rogue || stats.Class == "Rogue";
			magician = magician || stats.Class == "Magician";
		}

		// The scale shrinks the figures on short screens but never enlarges them. An active height
		// of 600 gives 0.75, and 1080 is capped at 1.
		float scaleTarget = ServiceLocator.UIManager.ActiveHeight / 800f;

		if(scaleTarget > 1)
		{
			scaleTarget = 1;
		}


		if(!fighter)
		{
			GameObject fighterMale = ServiceLocator.ResourceCache.FetchPrefabFromDisk("m_fighter_highlight");
			
			FighterMaleRoot.AddChild(fighterMale);
			fighterMale.transform.localPosition = Vector3.zero;
			// A negative x scale mirrors the figure horizontally. The same is done for the female
			// rogue below.
			fighterMale.transform.localScale = new Vector3(-scaleTarget,scaleTarget);

			GameObject fighterFemale = ServiceLocator.ResourceCache.FetchPrefabFromDisk("f_fighter_highlight");
			
			FighterFemaleRoot.AddChild(fighterFemale);
			fighterFemale.transform.localPosition = Vector3.zero;
			fighterFemale.transform.localScale = new Vector3(scaleTarget,scaleTarget);
		}

		if(!magician)
		{
			GameObject magicianMale = ServiceLocator.ResourceCache.FetchPrefabFromDisk("m_magician_highlight");
			
			MagicianMaleRoot.AddChild(magicianMale);
			magicianMale.transform.localPosition = Vector3.zero;
			magicianMale.transform.localScale = new Vector3(scaleTarget,scaleTarget);
			
			GameObject magicianFemale = ServiceLocator.ResourceCache.FetchPrefabFromDisk("f_magician_highlight");
			
			MagicianFemaleRoot.AddChild(magicianFemale);
			magicianFemale.transform.localPosition = Vector3.zero;
			magicianFemale.transform.localScale = new Vector3(scaleTarget,scaleTarget);
		}

		if(!rogue)
		{
			GameObject rogueMale = ServiceLocator.ResourceCache.FetchPrefabFromDisk("m_rogue_highlight");
			
			RogueMaleRoot.AddChild(rogueMale);
			rogueMale.transform.localPosition = Vector3.zero;
			rogueMale.transform.localScale = new Vector3(scaleTarget,scaleTarget);
			
			GameObject rogueFemale = ServiceLocator.ResourceCache.FetchPrefabFromDisk("f_rogue_highlight");
			
			RogueFemaleRoot.AddChild(rogueFemale);
			rogueFemale.transform.localPosition = Vector3.zero;
			rogueFemale.transform.localScale = new Vector3(-scaleTarget,scaleTarget);
		}

		// A class backing is shown only when that class is offered.
		FighterBacking.gameObject.SetActive(!fighter);
		RogueBacking.gameObject.SetActive(!rogue);
		MagicianBacking.gameObject.SetActive(!magician);

		// Setup reports the popup ready, so both StartSequence and Init reach this call.
		ServiceLocator.UIManager.OnPopupReady(this);
	}
	
	/// <summary>
	/// With no initial hero this picks "e_player_fighter_male", otherwise "e_hero_fighter_male".
	/// All six Pick methods follow this pattern.
	/// </summary>
	public void PickFighterMale()
	{
		string entityTemplateId = "e_hero_fighter_male";
		
		if(string.IsNullOrEmpty(GameState.Player.InitialHero))
		{
			entityTemplateId = "e_player_fighter_male";
		}
		
		GameState.Player.PickFTUEHero(entityTemplateId);
		Close();
	}
	
	public void PickFighterFemale()
	{
		string entityTemplateId = "e_hero_fighter_female";
		
		if(string.IsNullOrEmpty(GameState.Player.InitialHero))
		{
			entityTemplateId = "e_player_fighter_female";
		}
		
		GameState.Player.PickFTUEHero(entityTemplateId);
		Close();
	}
	
	public void PickMagicianMale()
	{
		string entityTemplateId = "e_hero_magician_male";

		if(string.IsNullOrEmpty(GameState.Player.InitialHero))
		{
			entityTemplateId = "e_player_magician_male";
		}
		
		GameState.Player.PickFTUEHero(entityTemplateId);
		Close();
	}
	
	public void PickMagicianFemale()
	{
		string entityTemplateId = "e_hero_magician_female";
		
		if(string.IsNullOrEmpty(GameState.Player.InitialHero))
		{
			entityTemplateId = "e_player_magician_female";
		}
		
		GameState.Player.PickFTUEHero(entityTemplateId);
		Close();
	}
	
	public void PickRogueMale()
	{
		string entityTemplateId = "e_hero_rogue_male";
		
		if(string.IsNullOrEmpty(GameState.Player.InitialHero))
		{
			entityTemplateId = "e_player_rogue_male";
		}
		
		GameState.Player.PickFTUEHero(entityTemplateId);
		Close();
	}
	
	public void PickRogueFemale()
	{
		string entityTemplateId = "e_hero_rogue_female";
		
		if(string.IsNullOrEmpty(GameState.Player.InitialHero))
		{
			entityTemplateId = "e_player_rogue_female";
		}
			
		GameState.Player.PickFTUEHero(entityTemplateId);
		Close();
	}
}
