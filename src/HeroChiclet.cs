/*
 * Draws a hero portrait tile from layered UI sprites (background, base body, hair, border, evolve
 * stars and status banner) and adds click, training and movement helpers. Every Init path sets
 * depth and background, then LoadChiclet fetches the template's icon asset asynchronously. A path
 * containing "icon:" gives a whole icon object; any other path's asset becomes the Base sprite,
 * and a copy of it becomes the Hair sprite. UpdateDepth stacks these layers above the tile's own
 * sprite and runs again once the asset arrives. InitWithTemplate builds a temporary hero entity so
 * heroes the player lacks can be drawn; OnDestroy removes that entity, and SetBanner does nothing
 * while it exists. When Owned is false, base, hair and stars are greyed as they are set, and
 * InitWithStatsComp also greys the border.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeroChiclet : MonoBehaviour {
	
	public delegate void OnAssetCreatedCallback(GameObject asset);
	
	/// <summary>
	/// Reset color that every Init path applies through SetBackground.
	/// </summary>
	public static Color DEFAULT_BACKGROUND_COLOR = new Color(0, 0, 0);
	
	public UISprite Background;
	public UISprite Base;
	public UISprite Hair;
	public UISprite Border;
	public GameObject Icon;
	public GameObject DefaultBase;
	public GameObject StarRoot;
	public UISprite[] EvolveStars;
	public GameObject BlueBanner, RedBanner, GreyBanner, DefendIcon;
	public UILabel BannerLabel;
	public UILabel LevelLabel;
	public GameObject InjuryOverlay;
	public GameObject CheckMark;
	public GameObject EmptySlotGO;
	/// <summary>
	/// Hero whose data is drawn. Refresh, SetBanner, AddButtonCallback and ShowHeroDetails all read
	/// it.
	/// </summary>
	public EntityPersistentData heroData;
	public HeroLabelMode LabelMode { get; set; }
	public bool AtMaxLevel { get; set; }
	public OnAssetCreatedCallback OnAssetCreated { get; set; }
	/// <summary>
	/// Temporary entity made by InitWithTemplate. It is destroyed in OnDestroy, and while it is set
	/// SetBanner returns early.
	/// </summary>
	protected GameObject SimulatedHeroGO = null;
	/// <summary>
	/// Asset name taken from the icon path. It is the prefix for the base sprite (plus "_base") and
	/// the hair sprites (plus "_hair_" and the id).
	/// </summary>
	protected string baseName;
	protected bool Owned = true;//Default to owning the character
	
	/// <summary>
	/// Draws a hero from the player's hero table by entity id, with stars and banner off.
	/// </summary>
	public void Init(string entityId) {
		Init (GameState.Player.Heroes[entityId]);
	}
	
	/// <summary>
	/// With no data or an empty template id, only the DefaultBase placeholder is shown. Otherwise
	/// the border follows the equipment level, stars and banner are drawn if requested, and the
	/// portrait load starts with the hero's hair type.
	/// </summary>
	public void Init(EntityPersistentData data = null, bool showEvolveStars = false, bool showBanner = false) {
		heroData = data;
		UpdateDepth(gameObject.GetComponent<UISprite>().depth);
		SetBackground(DEFAULT_BACKGROUND_COLOR);
		if(data != null && !String.IsNullOrEmpty(data.EntityTemplateId)) {
			GameObject heroBase = ServiceLocator.EntityTemplates.getEntityTemplateByName(data.EntityTemplateId);
			StatisticsComponent sc = heroBase.GetComponent<StatisticsComponent>();
			string path = heroBase.GetComponent<AssetComponent>().Icon;
			baseName = path.GetAssetName();
			
			SetBorder((int)heroData.Stats.EquipmentLevel);
			if(showEvolveStars) {
				SetEvolveStars((int)heroData.Stats.EvolveLevel);
			}
			if(showBanner){
				SetBanner(null);
			}
			if(DefaultBase != null) {
				DefaultBase.SetActive(false);
			}
			// The load is asynchronous, so Base and Hair exist only after its callback has run.
			LoadChiclet(path, baseName + "_base", data.Stats.HairType);
		}else if(DefaultBase != null) {
			DefaultBase.SetActive(true);
		}
	}

	/// <summary>
	/// Initializes the chiclet using a hero template id. This function does not require the player to own the hero.
	/// </summary>
	/// <param name="etId">Et identifier.</param>
	public void InitWithTemplate(string etId, bool showEvolveStars = false, bool showBanner = false, bool doesOwn = true) 
	{
		// Set before Init, which never resets it, so greying applies to every sprite Init and the
		// load callback set afterward.
		Owned = doesOwn;
		UpdateDepth(gameObject.GetComponent<UISprite>().depth);
		SetBackground(DEFAULT_BACKGROUND_COLOR);
		if (!String.IsNullOrEmpty (etId)) {
			GameObject heroBase = ServiceLocator.EntityTemplates.getEntityTemplateByName (etId);
			// A fresh entity is created and initialized so that Init can read its persistent data
			// the same way it reads an owned hero's.
			SimulatedHeroGO = ServiceLocator.EntityTemplates.createEntityByName (etId);
			SimulatedHeroGO.GetData ().Initialize(SimulatedHeroGO);
			Init (SimulatedHeroGO.GetData (), showEvolveStars, showBanner);
		} else if (DefaultBase != null) {
			DefaultBase.SetActive (true);
		}
	}

	/// <summary>
	/// Draws directly from a stats component's game object. No border level, stars or banner are
	/// set, and heroData is left unchanged.
	/// </summary>
	public void InitWithStatsComp(StatisticsComponent stats, bool doesOwn = true) 
	{
		Owned = doesOwn;
		UpdateDepth(gameObject.GetComponent<UISprite>().depth);
		SetBackground(DEFAULT_BACKGROUND_COLOR);
		string path = stats.gameObject.GetComponent<AssetComponent>().Icon;
		baseName = path.GetAssetName();
		if (!Owned) {
			Border.Grayscale();
		}
		LoadChiclet(path, baseName + "_base", stats.HairType);
	}

	/// <summary>
	/// Runs Init again with the same data. Evolve stars are kept if the first star is visible now;
	/// the banner is not redrawn.
	/// </summary>
	public void Refresh() {
		Init(heroData, 
		    StarRoot != null && EvolveStars[0].gameObject.activeSelf, 
		    false);
	}
	
	/// <summary>
	/// Layer order above the tile's own sprite: base, icon and placeholder at +1, hair at +2,
	/// border at +3, stars and banners at +4, and the banner label at +5. With a depth of 10, hair
	/// draws at 12 and the banner label at 15.
	/// </summary>
	public void UpdateDepth(int depth) {
		gameObject.GetComponent<UISprite>().depth = depth;
		if(Base != null) {
			Base.depth = depth + 1;
		}
		if(Icon != null) {
			Icon.GetComponent<UIWidget>().depth = depth + 1;
		}
		if(DefaultBase != null) {
			DefaultBase.GetComponent<UISprite>().depth = depth + 1;
		}
		if(Hair != null) {
			Hair.depth = depth + 2;
		}
		if(Border != null) {
			Border.depth = depth + 3;
		}
		if(StarRoot != null) {
			foreach(var star in EvolveStars){
				star.depth = depth + 4;
			}
		}
		// Once BlueBanner is set, RedBanner and BannerLabel are used without checks. Only the grey
		// banner and the defend icon are optional.
		if(BlueBanner != null) {
			BlueBanner.GetComponent<UISprite>().depth = depth + 4;
			RedBanner.GetComponent<UISprite>().depth = depth + 4;
			if(GreyBanner != null){
				GreyBanner.GetComponent<UISprite>().depth = depth + 4;
			}
			if(DefendIcon != null) {
				DefendIcon.GetComponent<UISprite>().depth = depth + 4;
			}
			BannerLabel.depth = depth + 5;
		}
	}
	
	public void Clear() {
		Base.gameObject.SetActive(false);
		if(Hair != null) {
			Hair.gameObject.SetActive(false);
		}
		Border.gameObject.SetActive(false);
		for(int i = 0; i < EvolveStars.Length; i++) {
			EvolveStars[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Destroys any existing base, hair and icon before requesting the new asset, so repeated loads
	/// do not stack layers.
	/// </summary>
	public void LoadChiclet(string path, string baseSprite, int hairType) {
		
		if(Base != null) {
			Destroy(Base.gameObject);
			Base = null;
		}
		if(Hair != null) {
			Destroy(Hair.gameObject);
			Hair = null;
		}
		if(Icon != null) {
			Destroy(Icon);
			Icon = null;
		}
		
		ServiceLocator.ResourceCache.Create(path, gameObject, delegate(GameObject baseAsset) {
			// The chiclet may be destroyed before the asset arrives. Unity's overloaded null check
			// then reports this as null, and the asset is destroyed instead of attached.
			if(this != null) {
				if(baseAsset != null) {

					// An "icon:" path yields a finished icon object, with no separate hair layer.
					if(path.Contains("icon:")) {
						baseAsset.name = "Icon";
						Icon = baseAsset;
						gameObject.AddChild(baseAsset);
						baseAsset.transform.localPosition = UnityEngine.Vector3.zero;
						baseAsset.transform.localScale = UnityEngine.Vector3.one;

					}else{
						baseAsset.name = "Base";
						Base = baseAsset.GetComponent<UISprite>();
						gameObject.AddChild(baseAsset);
						baseAsset.transform.localPosition = UnityEngine.Vector3.zero;
						baseAsset.transform.localScale = UnityEngine.Vector3.one;
						// Stays hidden until SetBase picks its sprite.
						baseAsset.SetActive(false);
						
						// Hair is a clone of the base object, later given a hair sprite name.
						// AutoEject is switched off on the clone's auto-destruct component before
						// that component is removed.
						GameObject hairAsset = Instantiate(baseAsset) as GameObject;
						if(hairAsset.HasComponent<BundledAssetAutoDestruct>()) {
							hairAsset.GetComponent<BundledAssetAutoDestruct>().AutoEject = false;
							Destroy(hairAsset.GetComponent<BundledAssetAutoDestruct>());
						}
						hairAsset.name = "Hair";
						Hair = hairAsset.GetComponent<UISprite>();
						gameObject.AddChild(hairAsset);
						hairAsset.transform.localPosition = UnityEngine.Vector3.zero;
						hairAsset.transform.localScale = UnityEngine.Vector3.one;
						hairAsset.SetActive(false);
						
						SetBase(baseSprite);
						SetHair(hairType);
					}
					
					// Depth is applied again because the new Base, Hair or Icon did not exist when
					// Init last set it.
					UpdateDepth(gameObject.GetComponent<UISprite>().depth);

					// Listeners hear about the asset only after it has been placed and layered.
					if(OnAssetCreated != null) {
						OnAssetCreated(this.gameObject);
					}
					
				}else{
					GameLog.error("Could not find chiclet at: " + path);
				}
				
			}else {
				Destroy(baseAsset);
			}
		});
	}
	
	/// <summary>
	/// Shows the named sprite on Base, greys it when the hero is not owned, and sizes it to the
	/// sprite. Any exception, including Base not yet being loaded, is only logged at debug level.
	/// </summary>
	public void SetBase(string spriteName) {
		try {
			Base.spriteName = spriteName;
			Base.gameObject.SetActive(true);
			if(!Owned) {
				Base.Grayscale();
			}
			Base.MakePixelPerfect();
		}catch(System.Exception e) {
			GameLog.debug("Could not set base '" + spriteName + "'");
		}
	}
	
	public void SetSkinTone(UnityEngine.Color color) {
	}
	
	/// <summary>
	/// Hair id 0 means no hair and hides the layer. Other ids select baseName + "_hair_" + id, so a
	/// baseName of "knight" with id 3 gives "knight_hair_3".
	/// </summary>
	public void SetHair(int hairId) {
		string hairName = baseName + "_hair_" + hairId;
		try {
			if(hairId == 0) {
				if(Hair != null) {
					Hair.gameObject.SetActive(false);
				}
			}else{
				Hair.spriteName = hairName;
				Hair.gameObject.SetActive(true);
				if(!Owned) {
					Hair.Grayscale();
				}else{
					Hair.color = Color.white;
				}
				Hair.MakePixelPerfect();
			}
		}catch(System.Exception e) {
			GameLog.debug("Could not set hair '" + hairName + "'");
		}
	}

	public void SetLevelLabel(int level) {
		LevelLabel.gameObject.SetActive(true);
		LevelLabel.text = JB.LocWithParams("level_label", Hash.Create("level", level.ToString("N0")));
	}

	public void EnableCheckMark(){
		if (CheckMark != null) {
			CheckMark.SetActive (true);
		}
	}
	
	/// <summary>
	/// Replaces any click handlers with one that calls the named method on target. The handler
	/// passes the hero's entity id, or an empty string when there is no hero data.
	/// </summary>
	public void AddButtonCallback(MonoBehaviour target, string method) {
		EventDelegate del = new EventDelegate();
		del.target = target;
		del.methodName = method;
		del.parameters[0] = new EventDelegate.Parameter(heroData != null ? heroData.EntityId : String.Empty);
		
		if(!gameObject.HasComponent<UIButton>()) {
			gameObject.AddComponent<UIButton>().onClick.Add(del);
		}else {
			gameObject.GetComponent<UIButton>().onClick.Clear();
			gameObject.GetComponent<UIButton>().onClick.Add(del);
		}
	}
	
	/// <summary>
	/// The button's normal, hover and pressed colors are set to the same value so that pointer
	/// states do not change the background.
	/// </summary>
	public void SetBackground(Color backgroundColor) {
		if(Background == null) {
			return;
		}
		Background.color = backgroundColor;
		UIButton button = gameObject.GetComponent<UIButton>();
		if(button != null) {
			button.defaultColor = backgroundColor;
			button.hover = backgroundColor;
			button.pressed = backgroundColor;
		}
	}
	
	public void SetBorder(int level) {
		if(Border == null) {
			return;
		}
		
		// Levels 0 to 9 each map to a rim sprite; any other value falls to the default name.
		Border.spriteName = GetBorderSpriteName(level);
		Border.gameObject.SetActive(true);
	}
	
	public void ClearEvolveStars() {
		for(int i = 0; i < EvolveStars.Length; i++) {
			EvolveStars[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shows the first level stars and shifts StarRoot by x = 122 - (level - 1) * 7.5, so one star
	/// sits at 122 and three at 107. The level must not exceed the number of stars in EvolveStars.
	/// </summary>
	public void SetEvolveStars(int level) {
		if(StarRoot == null) {
			return;
		}
		
		ClearEvolveStars();
		
		for(int i = 0; i < level; i++) {
			EvolveStars[i].gameObject.SetActive(true);
			if(!Owned) {
				EvolveStars[i].Grayscale();
			}
		}
		
		StarRoot.transform.setLocalX(122f - ((level - 1) * 7.5f));
	}

	public void OnDestroy(){
		if(SimulatedHeroGO != null) {
			GameObject.Destroy(SimulatedHeroGO);
		}
	}
	
	/// <summary>
	/// With no status, HeroManager chooses the label and banner for the hero. With a status, the
	/// text is shown and one banner is chosen in priority order: red, then grey, then the defend
	/// icon (which also hides the label), then blue.
	/// </summary>
	public void SetBanner(string status = null, bool showRedBanner = false, bool showGreyBanner = false) {
		if(BlueBanner == null) {
			return;
		}

		if (SimulatedHeroGO != null) {
			//Don't show banner when using a simulated hero
			return;
		}

		// Read before branching, but used only when a status string is given.
		bool defending = GameState.Player.IsHeroDefending(heroData.EntityId);
		if (status == null) {
			ServiceLocator.HeroManager.SetHeroStatusLabel(
				heroData.EntityId,
				BannerLabel,
				BlueBanner,
				RedBanner,
				GreyBanner,
				DefendIcon,
				LabelMode,
				AtMaxLevel);
		}else{
			BannerLabel.gameObject.SetActive(true);
			BannerLabel.text = status;
			if(showRedBanner){
				RedBanner.SetActive(true);
				BlueBanner.SetActive(false);
				if(DefendIcon != null){
					DefendIcon.SetActive(false);
				}
				if(GreyBanner != null){
					GreyBanner.SetActive(false);
				}
			}else if (showGreyBanner) {
				RedBanner.SetActive(false);
				BlueBanner.SetActive(false);
				if(DefendIcon != null){
					DefendIcon.SetActive(false);
				}
				if(GreyBanner != null){
					GreyBanner.SetActive(true);
				}
			}else if(defending){
				BannerLabel.gameObject.SetActive(false);
				RedBanner.SetActive(false);
				BlueBanner.SetActive(false);
				if(DefendIcon != null){
					DefendIcon.SetActive(true);
				}
				if(GreyBanner != null){
					GreyBanner.SetActive(false);
				}
			}else {
				BlueBanner.SetActive(true);
				RedBanner.SetActive(false);
				if(DefendIcon != null){
					DefendIcon.SetActive(false);
				}
				if(GreyBanner != null){
					GreyBanner.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Opens the training popup at the training point the map ties to this hero, registers it as
	/// TrainingPopup.Instance and attaches onClose.
	/// </summary>
	public void ShowHeroDetails(System.Collections.Generic.List<string> heroList = null, int targetLevel = -1, OnTrainingCloseCallback onClose = null) {
		if(heroList == null) {
			heroList = new System.Collections.Generic.List<string>();
			heroList.Add(heroData.EntityId);
		}
		EntityPersistentData trainPoint = GameState.Map.GetTrainPointForHero(heroData.EntityId);
		TrainingPopup tp = ServiceLocator.UIManager.OpenPopupImmediate<TrainingPopup>("TrainingPopup");
		TrainingPopup.Instance = tp;
		tp.ShowBuilding(trainPoint.EntityTemplateId, heroData.EntityId, targetLevel);
		tp.TrainingClosedCallback = onClose;
	}
	
	/// <summary>
	/// Places the chiclet slightly left of from's position, 200 units lower in z than from, and
	/// copies from's scale. It then moves to to's position (z minus 100) over 0.2 s and calls
	/// OnHeroChicletMove with endScale.
	/// </summary>
	public void MoveAndScale(GameObject from, GameObject to, Vector3 endScale) {
		Vector3 start = new Vector3(from.transform.position.x, from.transform.position.y, from.transform.position.z - 100);
		Vector3 end = new Vector3(to.transform.position.x, to.transform.position.y, to.transform.position.z - 100);
		gameObject.transform.position = new Vector3(start.x - 0.001f, start.y, start.z - 100);
		gameObject.transform.localScale = from.transform.localScale;
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.2f, "position", end, "easetype", "linear", "oncompletetarget", gameObject, "oncomplete", "OnHeroChicletMove", "oncompleteparams", endScale));
	}
	
	/// <summary>
	/// Second stage of MoveAndScale: scales to endScale over 0.1 s.
	/// </summary>
	public void OnHeroChicletMove(Vector3 endScale) {
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0.1f, "scale", endScale, "easetype", "linear"));
	}
	
	/// <summary>
	/// Rim color by equipment level: 0 white, 1 and 2 green, 3 to 5 blue, 6 to 9 purple.
	/// </summary>
	public static string GetBorderSpriteName(int level) {
		switch(level) {
		case 0:
			return "WhiteRim01@sprite";
		case 1:
			return "GreenRim01@sprite";
		case 2:
			return "GreenRim02@sprite";
		case 3:
			return "BlueRim01@sprite";
		case 4:
			return "BlueRim02@sprite";
		case 5:
			return "BlueRim03@sprite";
		case 6:
			return "PurpleRim01@sprite";
		case 7:
			return "PurpleRim02@sprite";
		case 8:
			return "PurpleRim03@sprite";
		case 9:
			return "PurpleRim04@sprite";
		default:
			return "WhiteRim01";
		}
	}
	
}
