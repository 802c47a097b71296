/*
 * The naming and confirmation step after a hero is picked. Setup stores the hero and fills the
 * name field, class, label icons, stars, attribute icon and first combat trait, then shows the
 * popup and reports it ready. Typing capitalizes the first letter, and OnSubmitName stores the
 * name. CommitHeroSelect writes the hero into the player's roster, unlocks the house for its
 * primary attribute, queues the pick transaction, marks first play complete and closes the popup.
 * RedoHeroSelect discards this popup and reopens the hero picker.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FTUENameHeroPopup : PopupBehavior
{
	/// <summary>
	/// The base x position of the label icon row, which setStatsIcons shifts per label.
	/// </summary>
	protected const int LABEL_ROOT_X = 50;
	protected string HeroEntityId;
	protected EntityPersistentData Hero;

	public GameObject LabelRoot;
	public UISprite[] LabelIcons;
	public UISprite AttributeIcon;
	public GameObject[] StarSprites;

	public UILabel TitleText;
	public UILabel ClassText;
	public UILabel ClassLabelText;

	public UIButton ProcessButton;
	public UILabel ProcessButtonText;

	public UIButton StartOverButton;
	public UILabel StartOverButtonText;

	public GameObject ProfileRoot;
	public HeroPortrait HeroPortrait;
	public UIInput NameField;
	public GameObject HighlightArrow;

	public GameObject TraitRoot;
	public UILabel TraitName;
	public UILabel TraitDescription;
	public GameObject TraitIconContainer;

	public GameObject CloseButton;

	/// <summary>
	/// The popup is hidden first, and SetupProfile turns it back on once the panels are filled.
	/// </summary>
	public void Setup(EntityPersistentData hero)
	{
		gameObject.SetActive(false);

		if(CloseButton != null)
		{
			CloseButton.SetActive(false);
		}

		Hero = hero;

		SetupHeropanel();

		JB.Milestone("pick_hero");

		SetupTrait();
		ServiceLocator.SoundManager.PlayClip("PortalStinger");
		
		ServiceLocator.UIManager.OnPopupReady(this);
	}
	
	public void ShakeCamera()
	{
		(ServiceLocator.SceneManager.GetActiveScene() as MapScene).ShakeCamera(20, .5f);
	}

	public void Refresh()
	{
		GameObject hero = ServiceLocator.EntityTemplates.getEntityTemplateByName(Hero.EntityTemplateId);

		StatisticsComponent stats = hero.GetComponent<StatisticsComponent>();
		TitleText.gameObject.SetActive(false);

		// A random name for the template's sex fills the field only while the hero has no custom
		// name. Once a name is stored, the field shows that name instead.
		if(string.IsNullOrEmpty(Hero.Stats.CustomName))
		{
			GameObject names = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_character_names");
			string randName = names.GetComponent<HeroNamingComponent>().GetRandomFullName(stats.Sex);
			NameField.value = randName;
		}
		else
		{
			NameField.value = Hero.Stats.CustomName;
		}
		
		ProcessButton.isEnabled = true;
		HighlightArrow.SetActive(false);

		ProcessButtonText.text = JB.Loc("select_this_hero");
		StartOverButtonText.text = JB.Loc("reselect_hero");

		ClassLabelText.text = JB.Loc("hero_select_class");
		ClassText.text = JB.Loc(Hero.EntityTemplateId, "Classes");
	}

	/// <summary>
	/// Refresh runs first so the field already has its name. The field is then focused with the
	/// on-screen keyboard suppressed until OnInputPress lifts that.
	/// </summary>
	protected void SetupHeropanel()
	{
		Refresh();

		NameField.gameObject.SetActive(true);
		NameField.suppressKeyboard = true;
		NameField.suppressDeselect = true;
		NameField.ForceSelect();

		setStatsIcons();
		SetupProfile();
	}

	protected void SetupProfile()
	{
		AssetComponent heroAsset = ServiceLocator.EntityTemplates.getEntityTemplateByName(Hero.EntityTemplateId).GetComponent<AssetComponent>();
		
		// With no Profile asset, the plain sprite on ProfileRoot is enabled instead of the
		// portrait.
		if(heroAsset.Profile == null)
		{
			ProfileRoot.GetComponent<UISprite>().enabled = true;
			gameObject.SetActive(true);			
		}
		else
		{
			HeroPortrait.Init(Hero, true);
			gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Only the first trait with a non-empty CombatType is shown. If there is none, the trait
	/// labels and icon are left as they were.
	/// </summary>
	protected void SetupTrait()
	{
		if(TraitRoot != null)
		{
			StatisticsComponent stats = ServiceLocator.EntityTemplates.getEntityTemplateByName(Hero.EntityTemplateId).GetComponent<StatisticsComponent>();
			List<string> traits = stats.GetAllTraits();

			foreach(string trait in traits)
			{
				GameObject traitEt = ServiceLocator.EntityTemplates.getEntityTemplateByName(trait);
				TraitComponent traitComp = traitEt.GetComponent<TraitComponent>();

				if(!string.IsNullOrEmpty(traitComp.CombatType))
				{
					AssetComponent asset = traitEt.GetComponent<AssetComponent>();
					ServiceLocator.ResourceCache.Create(asset.Icon, TraitIconContainer, go =>
					{
						TraitIconContainer.AddChild(go);
						
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
						go.GetComponent<UIWidget>().depth = 2;
					});
					
					TraitName.text = JB.Loc(trait, "Traits");
					TraitDescription.text = JB.Loc(trait + "_desc", "Traits");					
					break;
				}
			}			
		}
	}
	
	/// <summary>
	/// Only the first press lifts the suppression and reselects the field so the keyboard appears.
	/// Later presses do nothing.
	/// </summary>
	public void OnInputPress()
	{
		if(NameField.suppressKeyboard)
		{
			NameField.suppressKeyboard = false;
			NameField.suppressDeselect = false;
			NameField.ForceSelect();
		}
	}

	public void OnTyping()
	{
		// Only a one-character value is uppercased, for example "a" becomes "A". Later characters
		// are left as typed.
		if(NameField.gameObject.activeSelf && NameField.value.Length == 1)
		{
			NameField.value = NameField.value.ToUpper();
		}
	}

	public void OnSubmitName()
	{
		// Nothing happens for an empty name or for the name already stored, so resubmitting the
		// same text does not refresh. The spotlight arrow is attached only while the button's
		// spotlight click count is zero.
		if(!string.IsNullOrEmpty(NameField.value) && Hero.Stats.CustomName != NameField.value)
		{		
			ProcessButton.isEnabled = true;
			
			Hero.Stats.CustomName = NameField.value;
			
			Refresh();
			
			if(ProcessButton.GetSpotlightClicks() == 0)
			{
				ProcessButton.AttachSpotlightArrow(1);
			}
		}
	}
	
	public void CommitHeroSelect()
	{
		// The field text is copied only when no name is stored yet. If the field is empty but a
		// name was stored earlier, the prompt still shows and the commit below still goes ahead
		// with the stored name.
		if (string.IsNullOrEmpty(NameField.value))
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("screenname_enter"), FlyupTextBehavior.DEFAULT, "FlyupText");
		}
		else if(string.IsNullOrEmpty(Hero.Stats.CustomName))
		{
			Hero.Stats.CustomName = NameField.value;
		}

		if(!string.IsNullOrEmpty(Hero.Stats.CustomName))
		{
			MapScene mapScene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;

			GameState.Player.Heroes[Hero.EntityId] = Hero;
			GameObject heroEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(Hero.EntityTemplateId);
			StatisticsComponent stats = heroEntity.GetComponent<StatisticsComponent>();

			// Any primary attribute other than Strength or Agility, including null, unlocks the
			// Intellect house.
			if(stats.PrimaryAttribute == "Strength")
			{
				GameState.Player.incrementCounter("HouseOfStrengthUnlocked");
			}
			else if(stats.PrimaryAttribute == "Agility")
			{
				GameState.Player.incrementCounter("HouseOfAgilityUnlocked");
			}
			else
			{
				GameState.Player.incrementCounter("HouseOfIntellectUnlocked");
			}

			FTUEPickInitialHeroTransaction transaction = new FTUEPickInitialHeroTransaction(Hero);
			transaction.queue();
			// The first hero picked and named ends first play: the town opens up and the hero walks in it.
			GameState.Player.HasCompletedFTUE = true;
			mapScene.Rigs.RefreshHeroes();
			MapScene.SyncTownHUD();

			RefocusOnBuilding = false;
			
			Close();
			JB.Milestone("pick_hero_confirm");
		}
		else
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_player_choose"), FlyupTextBehavior.ERROR, "FlyupText");
		}
	}
	
	/// <summary>
	/// Clearing InitialHero makes the reopened picker's Pick methods choose "player" templates
	/// again. It also means Setup no longer excludes that hero's class.
	/// </summary>
	public void RedoHeroSelect()
	{
		ServiceLocator.UIManager.FlushPopup(this.gameObject);
		Destroy(this.gameObject);
		GameState.Player.InitialHero = null;

		FTUEHeroSelectPopup heroSelect = ServiceLocator.UIManager.QueuePopup<FTUEHeroSelectPopup>("FtueHeroSelectNewPopup", true);
		heroSelect.Init();
		
	}

	public void setStatsIcons()
	{
		GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(Hero.EntityTemplateId);
		
		if (entityTemplate == null || entityTemplate.GetComponent<StatisticsComponent>() == null)
		{
			return;
		}
		
		StatisticsComponent stats = entityTemplate.GetComponent<StatisticsComponent>();
		
		//Setup stat locator sprites
		int spriteLabelSpot = LabelIcons.Length - stats.Labels.Count;
		
		for (int i = 0; i < stats.Labels.Count; i++)
		{
			LabelIcons[spriteLabelSpot].spriteName = StatisticsComponent.mapLabelToIcon(stats.Labels[i]);
			LabelIcons[spriteLabelSpot].gameObject.SetActive(true);
			spriteLabelSpot++;
		}
		
		int offset = LABEL_ROOT_X + (10 * (stats.Labels.Count - 1));
		
		LabelRoot.transform.localPosition = new Vector3(offset, 270, 0);
		
		// One star is shown per evolve level, so EvolveLevel must not exceed StarSprites.Length.
		for (int i = 0; i < Hero.Stats.EvolveLevel; i++)
		{
			StarSprites[i].SetActive(true);
		}
		
		if (stats.PrimaryAttribute != null)
		{
			// The sprite name is built from the attribute, for example
			// "IconAttributeStrength@sprite".
			AttributeIcon.spriteName = "IconAttribute" + stats.PrimaryAttribute + "@sprite";
		}
	}
}
