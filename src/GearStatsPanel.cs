/*
 * Shows one gear item's name, stock, up to four nonzero stat lines and level requirement, and runs
 * the action behind its single button. Init stores the hero, slot and owning HeroDetailsPopup,
 * then hands off to InitNoContext. Calling InitNoContext alone leaves targetHeroId null, which
 * hasContext treats as a view-only panel. UpdateStockLabeling works out the labels and button
 * state, and runs again from OnAnotherPopupClosed so that stock changed in other popups shows up.
 * EquipGear repeats the same checks to equip, open a recipe panel or show a job popup. Cleanup
 * reports back to the parent according to didEquip.
 */
using System;
using System.Collections.Generic;

public class GearStatsPanel : PopupBehavior {
	public UIButton EquipButton;
	public UILabel EquipLabel;
	public UILabel NameLabel;
	public UILabel StockLabel;
	public UILabel StatLabel1;
	public UILabel StatLabel2;
	public UILabel StatLabel3;
	public UILabel StatLabel4;
	public UILabel RequiresLabel;
	public UILabel RequiresQty;
	public UILabel FlavorLabel;
	public UnityEngine.GameObject GearSlot;

	/// <summary>
	/// Next stat line to fill. SetTargetStatLabel moves it from 1 to 4 and then sets it to null,
	/// after which any further stats are dropped.
	/// </summary>
	protected UILabel targetStatLabel;
	protected string targetEntityTemplateId;
	protected string targetHeroId;
	/// <summary>
	/// Recipe panel opened by EquipGear. While it is set, EquipGear returns at once, and Close
	/// closes it along with this panel.
	/// </summary>
	protected GearRecipePanel recipePanel;
	protected HeroDetailsPopup parent;
	protected int slotIndex;
	/// <summary>
	/// Set only after a successful equip. Cleanup uses it to choose between OnGearEquip and
	/// SyncPopup on the parent.
	/// </summary>
	protected bool didEquip = false;

	/// <summary>
	/// Only a hero id from Init gives the panel something to equip onto.
	/// </summary>
	protected bool hasContext { get { return targetHeroId != null; } }

	public void Init(string entityTemplateId, string heroEntityID, int slot, HeroDetailsPopup parent){ 
		targetHeroId = heroEntityID;
		this.parent = parent;
		slotIndex = slot;
		// Hero and slot must be stored before this call, because InitNoContext ends in
		// UpdateStockLabeling, which reads them.
		InitNoContext (entityTemplateId);
	}

	public void InitNoContext(string entityTemplateId) {
		targetEntityTemplateId = entityTemplateId;
		didEquip = false;
		// The stat lines and the cursor are reset so a reused panel does not keep the stats of an
		// earlier item.
		StatLabel1.text = string.Empty;
		StatLabel2.text = string.Empty;
		StatLabel3.text = string.Empty;
		StatLabel4.text = string.Empty;
		targetStatLabel = StatLabel1;

		UnityEngine.GameObject gearBase = ServiceLocator.EntityTemplates.getEntityTemplateByName(targetEntityTemplateId);
		ItemComponent ic = gearBase.GetComponent<ItemComponent>();

		//Set stock label
		UpdateStockLabeling();

		//Add icon
		AssetComponent assets = gearBase.GetComponent<AssetComponent>();
		// The icon arrives asynchronously. It is parented to GearSlot at origin and unit scale,
		// the slot's placeholder sprite is blanked, and the icon is drawn one depth above the
		// slot.
		ServiceLocator.ResourceCache.Create(assets.FramedIcon, GearSlot, delegate(UnityEngine.GameObject icon) {
				if(icon != null) {
					GearSlot.AddChild(icon);
					icon.transform.localPosition = UnityEngine.Vector3.zero;
					icon.transform.localScale = UnityEngine.Vector3.one;
					GearSlot.GetComponent<UISprite>().spriteName = string.Empty;
					icon.GetComponent<UIWidget> ().depth = GearSlot.GetComponent<UIWidget> ().depth + 1;
				}
			});

		//Add stat labels
		SetTargetStatLabel (JB.Loc ("stat_strength"), ic.Strength);
		SetTargetStatLabel (JB.Loc ("stat_intellect"), ic.Intellect);
		SetTargetStatLabel (JB.Loc ("stat_agility"), ic.Agility);
		SetTargetStatLabel (JB.Loc ("stat_physical_attack"), ic.PhysicalAttack);
		SetTargetStatLabel (JB.Loc ("stat_armor"), ic.Armor);
		SetTargetStatLabel (JB.Loc ("stat_magic_power"), ic.MagicPower);
		SetTargetStatLabel (JB.Loc ("stat_magic_resist"), ic.MagicResistance);
		SetTargetStatLabel (JB.Loc ("stat_hp"), ic.MaxHitPoints);
		SetTargetStatLabel (JB.Loc ("stat_life_steal"), ic.LifeSteal);
		SetTargetStatLabel (JB.Loc ("stat_critical_strike"), ic.CriticalStrike);
		SetTargetStatLabel (JB.Loc ("stat_healing_power"), ic.HealingPower);
		SetTargetStatLabel (JB.Loc ("stat_dodge"), ic.Dodge);
		SetTargetStatLabel (JB.Loc ("stat_armor_penetration"), ic.ArmorPenetration);
		SetTargetStatLabel (JB.Loc ("stat_spell_penetration"), ic.SpellPenetration);
		// Reported once the labels are set, even though the icon callback may still be pending.
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public override void OnAnotherPopupClosed() {
		UpdateStockLabeling();
	}

	/// <summary>
	/// Recomputes name, stock and requirement text, then picks the button text and state for one of
	/// four cases: view-only, already equipped, requirements met, or requirements not met.
	/// </summary>
	public void UpdateStockLabeling() {
		UnityEngine.GameObject gearBase = ServiceLocator.EntityTemplates.getEntityTemplateByName(targetEntityTemplateId);
		ItemComponent ic = gearBase.GetComponent<ItemComponent>();
		NameLabel.text = JB.Loc(targetEntityTemplateId, "Items");

		//Set stock label
		double quantity = GameState.Player.GetResourceValue (targetEntityTemplateId);
		StockLabel.text = JB.LocWithParams ("stock_label", Hash.Create ("quantity", quantity.ToString ("N0")));

		//Create context
		Dictionary<string, object> context = new Dictionary<string, object>();
		// Equip requirement checks read the hero from this context. Without a hero the entry holds
		// null.
		context["HeroID"] = targetHeroId;

		//Set requirement message
		RequiresLabel.text = string.Empty;
		RequiresQty.text = string.Empty;
		FlavorLabel.text = string.Empty;

		// Only a HeroLevelRequirement in the Equip set produces text, and if there are several the
		// last one wins. A value of 10 fills level_label with level "10".
		if(ic.Requirements.GetRequirementSetByName("Equip") != null) {
			foreach(Requirement r in ic.Requirements.GetRequirementSetByName("Equip").Requirements) {
				if(r.Type == "HeroLevelRequirement") {
					RequiresLabel.text = JB.LocWithParams ("requires_label", Hash.Create ("req", string.Empty));
					RequiresQty.text = JB.LocWithParams ("level_label", Hash.Create ("level", r.Value.ToString ("N0")));
				}
			}
		}

		// View-only: the button shows the OK text but is disabled.
		if(!hasContext) {
			EquipButton.isEnabled = false;
			EquipLabel.text = JB.Loc ("ok_label");

		} else if(isEquipped ()) {
			// Already in this slot: the stock line is replaced by the equipped text, and the
			// flavor text hides the requirement labels.
			EquipLabel.text = JB.Loc ("ok_label");
			setFlavorLabel(JB.Loc ("gear_equipped"));
			StockLabel.text = JB.Loc ("equipped");

		} else if(ic.Requirements.Check("Equip", null, context).Success) {
			// Requirements met. With no stock, a craftable item offers its recipe; otherwise the
			// button offers a forge job if the item is forgeable and the map has a forge building,
			// and is disabled if not. With stock, the button offers equip.
			EquipButton.state = UIButtonColor.State.Normal;
			RequiresQty.color = UnityEngine.Color.white;
			if(quantity <= 0 && ic.IsCraftable()) {
				EquipLabel.text = JB.Loc("recipe_label");
			}else if (quantity <= 0) {
				MapScene map = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
				string forge = map.FindForgeBuilding();
				if (CheckForge(targetEntityTemplateId) && forge != null) {
					EquipLabel.text = JB.Loc ("forge_button_text");
				}else{ 
					EquipLabel.text = JB.Loc ("equip_label");
					EquipButton.isEnabled = false;
				}
			} else {
				setFlavorLabel(JB.Loc ("gear_on_equip"));
				EquipLabel.text = JB.Loc ("equip_label");
			}

		} else {
			// Requirements not met: only a craftable item with zero stock keeps a usable button,
			// and it points to the recipe.
			if (quantity == 0 && ic.IsCraftable ()) {
				EquipButton.state = UIButtonColor.State.Normal;
				EquipLabel.text = JB.Loc ("recipe_label");
			} else {
				EquipButton.isEnabled = false;
				EquipLabel.text = JB.Loc ("equip_label");
			}
		}
	}

	protected bool CheckForge(string etId) {
		return ServiceLocator.JobManager.IsForgeable(etId);
	}

	/// <summary>
	/// Flavor text and the requirement labels are shown one or the other, so showing flavor text
	/// hides both requirement labels.
	/// </summary>
	protected void setFlavorLabel(string label) {
		RequiresLabel.gameObject.SetActive(false);
		RequiresQty.gameObject.SetActive(false);
		FlavorLabel.gameObject.SetActive(true);
		FlavorLabel.text = label;
	}

	/// <summary>
	/// Compares the template id stored at slotIndex in the hero's current equipment list. Without a
	/// hero the answer is false.
	/// </summary>
	protected bool isEquipped() {
		if (!hasContext)
			return false;
		EntityPersistentData heroData = GameState.Player.Heroes[ targetHeroId ];
		List<string> currentGear = heroData.Stats.CurrentEquipment;
		return currentGear[ slotIndex ] == targetEntityTemplateId;
	}

	/// <summary>
	/// Writes "label: value" into the next free stat line and advances the cursor. Zero values, and
	/// calls made after all four lines are used, are ignored. For example, 12 gives ": +12". A
	/// label matching stat_rfind or stat_sfind uses one decimal and a percent sign, so -3.5 gives
	/// ": -3.5%".
	/// </summary>
	protected void SetTargetStatLabel(string label, double quantity){
		if ( quantity != 0.0f && targetStatLabel != null ) {
			string s = label + ": ";
			if (label == JB.Loc ("stat_rfind") || label == JB.Loc ("stat_sfind")) {
				if (quantity > 0) {
					s += "+" + quantity.ToString ("N1");
				} else {
					s += quantity.ToString ("N1");
				}
				s += "%";
			} else {
				if (quantity > 0) {
					s += "+" + quantity.ToString ("N0");
				} else {
					s += quantity.ToString ("N0");
				}
			}
			targetStatLabel.text = s;

			//Move to next line
			if ( targetStatLabel == StatLabel4 ) {
				targetStatLabel = null;
			} else if (targetStatLabel == StatLabel3) {
				targetStatLabel = StatLabel4;
			} else if (targetStatLabel == StatLabel2) {
				targetStatLabel = StatLabel3;
			} else if (targetStatLabel == StatLabel1) {
				targetStatLabel = StatLabel2;
			}
		}
	}

	/// <summary>
	/// Button handler that follows the same branches as UpdateStockLabeling.
	/// </summary>
	public void EquipGear() {
		if(recipePanel != null) {
			//Recipe panel open
			return;
		}

		// In the view-only and equipped cases the button reads OK and only closes the panel.
		if (isEquipped() || !hasContext) {
			Close ();
			return;
		}

		UnityEngine.GameObject gearBase = ServiceLocator.EntityTemplates.getEntityTemplateByName(targetEntityTemplateId);
		ItemComponent ic = gearBase.GetComponent<ItemComponent>();
		Dictionary<string, object> context = new Dictionary<string, object>();
		context["HeroID"] = targetHeroId;
		MapScene map = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		string forge = map.FindForgeBuilding();

		// Equipping needs both stock and met requirements. Stock without met requirements shows
		// the requirement message as flyup text instead.
		if(GameState.Player.GetResourceValue(targetEntityTemplateId) > 0 && ic.Requirements.Check("Equip", null, context).Success) {
			ServiceLocator.GearManager.EquipGear(targetHeroId, targetEntityTemplateId, slotIndex);
			didEquip = true;
			Close();
		}else if (GameState.Player.GetResourceValue(targetEntityTemplateId) > 0) {
			ServiceLocator.UIManager.ShowFlyupText( ic.Requirements.GetLocalizedMessage("Equip", context), FlyupTextBehavior.DEFAULT,
			                                       "FlyupText");
		}else if(ic.IsCraftable() && recipePanel == null) {
			// Kept in recipePanel, which makes later presses return early while it is set. The
			// panel is drawn one panel depth below this one.
			recipePanel = ServiceLocator.UIManager.OpenPopupImmediate<GearRecipePanel>(
				"GearRecipePanel",
				false,
				false);
			recipePanel.Init(targetEntityTemplateId, this);
			recipePanel.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth -1; 
		}else if(CheckForge(targetEntityTemplateId) && forge != null) {
			ServiceLocator.JobManager.ShowJobsPopup(targetEntityTemplateId);
		}else {
			// Last resort: a generic error for non-craftable gear, otherwise the localized
			// requirement message.
			if(!ic.IsCraftable()) {
				ServiceLocator.UIManager.ShowFlyupText( JB.Loc("error_equip_gear") , FlyupTextBehavior.DEFAULT,
			                                       "FlyupText");
			}else{
				ServiceLocator.UIManager.ShowFlyupText( ic.Requirements.GetLocalizedMessage("Equip", context), FlyupTextBehavior.DEFAULT,
			                                       "FlyupText");
			}
		}
	}

	/// <summary>
	/// Slides 140 units left when start is true and right otherwise, starting from where the
	/// previous tween ended. With to.x at 0, a start tween runs from 0 to -140, and the next
	/// non-start tween runs from -140 back to 0.
	/// </summary>
	public void PlaySlideTween(bool start) {
		TweenPosition tween = gameObject.GetComponent<TweenPosition>();

		if(start) {
			tween.from = tween.to;
			tween.to = new UnityEngine.Vector3(tween.from.x - 140, tween.from.y, tween.from.z);
		}else {
			tween.from = tween.to;
			tween.to = new UnityEngine.Vector3(tween.from.x + 140, tween.from.y, tween.from.z);
		}
		tween.ResetToBeginning();
		tween.Play();
	}

	public override void Close() {
		if(recipePanel != null) {
			recipePanel.Close();
		}
		base.Close();
	}

	/// <summary>
	/// Only a panel given a parent through Init reports back. An equip sends the item and slot to
	/// OnGearEquip; anything else triggers a resync.
	/// </summary>
	public override void Cleanup() {
		if (parent != null) {
			if (didEquip) {
				parent.OnGearEquip(targetEntityTemplateId, slotIndex);
			} else {
				parent.SyncPopup();
			}
		}
		base.Cleanup();
	}
}
