/*
 * Extension methods on GameObject that read the JuiceboxGameObjectComponent (entity id, template
 * id, series, tags, inheritance chain, persistent data) and combine the template id with
 * Language.Get categories and key suffixes to produce localized strings. Other helpers work on the
 * hierarchy: parenting with layer propagation, recursive layer setting, and collecting,
 * destroying, fading and measuring children. A few wrap iTween shakes, tk2d sprite alpha, pooling
 * and debug logging. Most entity accessors call GetComponent<JuiceboxGameObjectComponent>() with
 * no null check, so they expect an entity; IsEntity tests for one.
 */
using UnityEngine;
using System.Collections.Generic;



public static class GameObjectExtensions
{
	public static bool IsEntity(this GameObject go)
	{
		// The component is looked up by its type name as a string rather than by generic type.
		return go.GetComponent("JuiceboxGameObjectComponent") != null;
	}
	
	public static void ResetScale(this GameObject go)
	{
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	public static float GetYOffset(this GameObject go)
	{
		return GenericDataComponent.GetYOffset(go, 0.0f);
	}
	
	public static void SetYOffset(this GameObject go, float value)
	{
		GenericDataComponent.SetYOffset(go, value);
	}

    public static void SetAlpha(this GameObject go, float alpha)
    {
        // Sprite?
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        if (sprite != null)
        {
            // Keeps the sprite's RGB and replaces only alpha; objects without a tk2dSprite on
            // themselves are left unchanged, and child sprites are not touched.
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }
    }
	
	public static Vector3 GetAudioPosition(this GameObject go)
	{
		// Keeps the world x and y but fixes z at -4000 whatever the object's depth.
		Vector3 pos = new Vector3(go.transform.position.x, go.transform.position.y, -4000.0f);
		return pos;
	}
	
	public static string GetCardName(this GameObject go)
	{
		string tId = go.GetEntityTemplateId();
		return Language.Get(tId, "Cards");
	}
	
	public static string GetCardDescription(this GameObject go)
	{
		string tId = go.GetEntityTemplateId();
		
		// Descriptions are returned only when the current language is EN; any other language gets
		// an empty string.
		if(GameConstants.CurrentLanguage == LanguageCode.EN)
		{
			return Language.Get(tId, "Card Descriptions");
		}
		return string.Empty;
	}
	
	public static string GetMissionDescription(this GameObject go)
	{
        string tId = go.GetEntityTemplateId();
		return Language.Get(tId, "Mission Descriptions");
	}
	
	public static string GetMarketName(this GameObject go)
	{
		string tId = go.GetEntityTemplateId();
		// The key wraps the template id, so template "foo" is looked up as "entity_foo_MarketName"
		// in the Resources category.
		string fId = "entity_" + tId + "_MarketName";
		return Language.Get(fId, "Resources");
	}
	
	public static string GetMarketDescription(this GameObject go)
	{
		string tId = go.GetEntityTemplateId();
		string fId = "entity_" + tId + "_MarketDescription";
		return Language.Get(fId, "Resources");
	}

	public static string GetMarketShortDescription(this GameObject go)
	{
		string tId = go.GetEntityTemplateId();
		string fId = "entity_" + tId + "_MarketShortDescription";
		return Language.Get(fId, "Resources");
	}

	/*
	 * Returns a list of all GameObjects stored in the root folder.
	 * 
	 * Check to see if go.transform.parent == null in order to filter out children.
	 */
	public static List<GameObject> GetRootSceneGameObjects(this GameObject go)
	{
		List<GameObject> list = new List<GameObject>();
		
		// FindObjectsOfTypeAll also returns inactive objects and loaded assets, so the filter
		// keeps only parentless objects whose hideFlags are not exactly HideInHierarchy; the
		// receiver itself is not used.
		System.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		for (int i=0; i < objs.Length; i++)
		{
			GameObject obj = objs[i] as GameObject;
			
			if (obj != null && obj.transform.parent == null && obj.hideFlags != HideFlags.HideInHierarchy)
			{
				list.Add(obj);
			}
		}
		
		return list;
	}
	
	public static string GetCardNameById(string entityTemplateId)
	{
		return Language.Get(entityTemplateId, "Cards");
	}
	
	public static void Shake(this GameObject go)
	{
		// Default shake lasts 0.5 seconds with 20 units on x and none on y.
		Shake(go, 0.5f, 20, 0);
	}
	
	public static void Shake(this GameObject go, float duration, int x, int y)
	{
		// Duration and per-axis amounts go to iTween.ShakePosition through a parameter hash.
		iTween.ShakePosition(go, iTween.Hash("time", duration, "x", x, "y", y));
	}

    public static void MildShake(this GameObject go)
    {
        // Shorter and smaller than the default shake, and it moves on both axes.
        Shake(go, 0.15f, 10, 10);
    }

	
	public static string GetResourceFriendlyName(this GameObject go)
	{
		string tId = go.GetEntityTemplateId();
        return Language.Get(tId, "Resources");
	}
	
	public static string GetAchievementDescription(this GameObject go)
	{
		string tId = GameObjectExtensions.GetEntityTemplateId(go);
		
		// The key is the template id with "_description" appended.
		return Language.Get(tId + "_description", "Achievements");
	}

    public static bool HasComponent<T>(this GameObject go) where T : Component
    {
        return go.GetComponent<T>() != null;
    }

    public static string GetFriendlyName(this GameObject go)
    {
        string tId = go.GetEntityTemplateId();
        // The checks run in order, so when several components are present Loot wins over
        // Achievement, which wins over Resource.
        string result = "null";

        // Is it a loot item?
        if (go.HasComponent<LootComponent>())
            result = Language.Get("entity_" + tId + "_MarketName", "Resources");
        else if (go.HasComponent<AchievementComponent>())
            result = Language.Get(tId, "Achievements");
        else if (go.HasComponent<ResourceComponent>())
            result = Language.Get(tId, "Resources");
        else
        {
            // Objects with none of the three components log an error and return a visible
            // placeholder string instead of throwing.
            Debug.LogError("MISSING LOC:" + tId);
            result = "MISSING LOC: " + tId;
        }

        return result;
    }



    /// <summary>
    /// A null parent or child makes this a silent no-op; otherwise the child's subtree takes the
    /// parent's layer before it is reparented, and only when the two root layers differ.
    /// </summary>
    public static void AddChild(this GameObject go, GameObject child)
    {
        // Make sure we're not doofuses
        if (child == null || go == null)
            return;

        // Set recursively on the model to handle difference in layers.
        if (child.layer != go.layer)
            child.SetLayerRecursively(go.layer);

        // Add Child
        child.transform.parent = go.transform;
    }

	/*
	 * Format resource amounts
	 */
	public static string FormatResourceAmount(this GameObject go, int amount)
	{
		// For now we just want to display amounts > 1 with the plural format
		if (amount > 1)
		{
			// Only amounts above 1 use the "<templateId>_amountPlural" key, with "amount"
			// formatted with group separators ("N0", so 1234 becomes "1,234" in English cultures);
			// 1, 0 and negatives fall through to the bare template key with no amount.
			return JB.LocWithParams(go.GetEntityTemplateId() + "_amountPlural", "Resources", Hash.Create("amount", amount.ToString("N0")));
		}
		
		return JB.Loc(go.GetEntityTemplateId(), "Resources");
	}
	
	/*
	 * Format resource amounts
	 */
	public static string FormatResourceAmount(this string entityTemplateId, int amount)
	{
		// For now we just want to display amounts > 1 with the plural format
		if (amount > 1)
		{
			// Same rule as the GameObject overload, but it takes the template id directly.
			return JB.LocWithParams(entityTemplateId + "_amountPlural", "Resources", Hash.Create("amount", amount.ToString("N0")));
		}
		
		return JB.Loc(entityTemplateId, "Resources");;
	}
	
	/**
	 * Returns the unique entity id
	 */
	public static string GetEntityId(this GameObject go)
	{
		// Needs a JuiceboxGameObjectComponent on the object; call IsEntity first when unsure.
		return go.GetComponent<JuiceboxGameObjectComponent>().EntityId;
	}

	/**
	 * Returns the entity's templated id
	 */
	public static string GetEntityTemplateId(this GameObject go)
	{
		return go.GetComponent<JuiceboxGameObjectComponent>().EntityTemplateId;
	}
	
	public static string Inherits(this GameObject go)
	{
		return go.GetComponent<JuiceboxGameObjectComponent>().Inherits;
	}
	
	/*
	 * Returns the entities StatisticsComponent
	 */
	public static StatisticsComponent GetStats(this GameObject go)
	{
		return go.GetComponent<StatisticsComponent>();
	}
	
	/*
	 * Returns the entity's current level from its LevelUpComponent
	 */
	public static int GetLevel(this GameObject go)
	{
		// Needs a LevelUpComponent on the object.
		return go.GetComponent<LevelUpComponent>().CurrentLevel;
	}
	
	
	public static Component[] GameComponents(this GameObject go)
	{
		// Only components deriving from BaseComponent are returned.
		return go.GetComponents(typeof(BaseComponent));
	}
	
	public static bool IsConsumable(this GameObject go)
	{
		bool consumable = false;
		JuiceboxGameObjectComponent jgoc = go.GetComponent<JuiceboxGameObjectComponent>();
		
		// Non-entities report false instead of failing, and the tag must match "consumable"
		// exactly.
		if (jgoc != null && jgoc.Tags.Contains("consumable"))
		{
			consumable = true;
		}
		
		return consumable;
	}
	
	/**
	 * Returns a reference to the game object's EntityPersistentData which contains all the
	 * runtime attributes for the object.
	 */
	public static EntityPersistentData GetData(this GameObject go)
	{
		return go.GetComponent<JuiceboxGameObjectComponent>().Data;
	}
		
	/**
	 * Checks for inheritence recursively, ie entity_struct_market_main inherits from entity_struct_main which inherits
	 * entity_struct_town_main and so on.
	 */
	public static bool Inherits(this GameObject go, string templateName)
	{
		// Walks the inheritance chain: true if the inherited name matches, otherwise loads that
		// template and repeats on it. For example, if X inherits "A" and A inherits "B", asking X
		// about "B" fails the first check, loads A, and matches there. The object's own template
		// id is never compared, only the names it inherits.
		JuiceboxGameObjectComponent jgoc = go.GetComponent<JuiceboxGameObjectComponent>();
		
		if (jgoc == null)
		{
			return false;
		}
		
		// A chain ends with false at an object with nothing inherited, and likewise at a
		// non-entity or at a name the template service cannot resolve.
		if (string.IsNullOrEmpty(jgoc.Inherits))
		{
			return false;
		}
		
		// Check this struct
		if (jgoc.Inherits == templateName)
		{
			return true;
		}
		
		// Check all the inherited structs
		GameObject entity = ServiceLocator.EntityTemplates.getEntityTemplateByName(jgoc.Inherits, false);
		if (entity != null)
		{
			return Inherits(entity, templateName);
		}
		
		return false;
	}
	
	
	/**
	 * Set's the layer of this object and all children objects recursively
	 */
	public static void SetLayerRecursively(this GameObject obj, int newLayer )
    {
		
		// A null object is ignored; otherwise the object takes the layer first, then each direct
		// child recurses, so the whole subtree ends up on newLayer.
		if (obj != null)
		{	
	        obj.layer = newLayer;
			
        	foreach(Transform child in obj.transform)
        	{
				if (child != null)
				{
	            	SetLayerRecursively(child.gameObject, newLayer);
				}
        	}
		}
    }
	
	
	public static void Describe(this GameObject go)
	{
		// Check if this is a game content object
		if (go.IsEntity())
		{
			GameLog.debug("===================================");
			GameLog.debug("Game Entity Object " + go.GetEntityId());
			GameLog.debug("===================================");
			GameLog.debug("Template " + go.GetEntityTemplateId());
			GameLog.debug(string.Empty);
			
			GameLog.debug("Components");
			Component[] compList = go.GetComponents(typeof(BaseComponent));
			for(int t=0; t < compList.Length; t++)
			{
				GameLog.debug(string.Empty);
				(compList[t] as BaseComponent).Describe();
				GameLog.debug(string.Empty);
			}
		}
		else
		{
			GameLog.debug("Not a content object");
		}
	}

    /// <summary>
    /// Debugging tool to print out all children of the parent.
    /// </summary>
    /// <param name="obj">Parent GameObject</param>
    public static void DebugPrintChildren(this GameObject obj)
    {
        int count = 0;
        string result = string.Empty;
        // Only direct children are counted, and their names are joined with spaces and logged at
        // error level.
        foreach (Transform child in obj.transform)
        {
            if (child != null)
            {
                result += child.gameObject.name + " ";
                count++;
            }
        }

        GameLog.error("GameObjectExtensions::DebugPrintChildren() : count = " + count + " Children names: " + result);
    }

    /// <summary>
    /// Debugging tool to print out the components in the game object
    /// </summary>
    /// <param name="obj">any game object</param>
    public static void DebugPrintComponents(this GameObject obj)
    {
        Component[] list = obj.GetComponents<Component>();
        string result = "GameObjectExtensions::DebugPrintComponents() : Printing Components for: ";
        foreach (Component comp in list)
        {
            result += comp.GetType() + " ";
        }
        GameLog.info(result);
    }

    public static string GetComponentNames(this GameObject obj)
    {
        // Builds the same type list as DebugPrintComponents but returns it, with a trailing space.
        Component[] list = obj.GetComponents<Component>();
        string result = string.Empty;
        foreach (Component comp in list)
        {
            result += comp.GetType() + " ";
        }
        return result;
    }
	
	public static void ReturnToPool(this GameObject obj)
	{
  	    // Only objects carrying a PrefabTagBehavior go back to their pool; null objects and
  	    // untagged ones are left as they are, not destroyed.
  	    if (obj != null)
        {
            PrefabTagBehavior tag = obj.GetComponent<PrefabTagBehavior>();
            if (tag != null)
            {
                tag.Pool.ReturnObject(obj);
            }
        }
	}
	
	public static string PrefabName(this GameObject obj)
	{
		ResourceCacheTag tag = obj.GetComponent<ResourceCacheTag>();
		// Returns null for objects without a ResourceCacheTag.
		if (tag != null)
		{
			return tag.Tag;
		}
		return null;
	}
	
	public static void AnchorTo(this GameObject obj, GameObject newParent)
	{
        // After reparenting, the local position is set to zero and the scale to one, so the object
        // sits at the parent's origin; rotation is kept, and the whole subtree moves to the
        // parent's layer.
        obj.transform.parent = newParent.transform;

		                                 
        // reset position and scale. It should be set by the parent...
        obj.transform.localPosition = new Vector3(0, 0, 0);
       	obj.transform.localScale  = new Vector3(1, 1, 1);

        // Set to common layer
        obj.SetLayerRecursively(newParent.layer);
	}
	
	public static void AnchorTo(this GameObject obj, Transform newParent)
	{
        // Forwards to the GameObject overload through the transform's owner.
        obj.AnchorTo(newParent.gameObject); 
	}
	
	/// <summary>
	/// Returns the largest world-space renderer width and height found anywhere in the subtree,
	/// with each axis taken on its own. A 2x1 parent with a 1x3 child gives (2,3,0), while a null
	/// object or a subtree with no renderers gives zero. z is always 0.
	/// </summary>
	public static Vector3 GetDimensionsFromLargestChild(this GameObject obj)
	{
		Vector3 dimentions = new Vector3(0,0,0);

        float x = 0;
        float y = 0;
		
		if (obj == null)
		{
			return dimentions;
		}
		
		if (obj.GetComponent<Renderer>() != null)
		{
            x = obj.GetComponent<Renderer>().bounds.size.x;
            y = obj.GetComponent<Renderer>().bounds.size.y;
		}
		
		foreach (Transform child in obj.transform)
        {
            Vector3 dim = child.gameObject.GetDimensionsFromLargestChild();
			
			if (dim.x > x)
				x = dim.x;
			
			if (dim.y > y)
				y = dim.y;
        }
		
		dimentions = new Vector3(x, y, 0);
		
		return dimentions;
	}
	
	public static void DestroyAllChildren(this GameObject obj)
	{
		// Destroy is deferred until the end of the frame, so the children remain in the hierarchy
		// for the rest of the frame.
		foreach(Transform child in obj.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}
	
	public static void DestroyAllChildrenRIGHTNOW(this GameObject obj)
	{

		// The children are copied to a list first because DestroyImmediate removes them from the
		// transform that would otherwise be enumerated.
		List<GameObject> childrenToKill = obj.GetAllChildren();
		
		foreach(GameObject child in childrenToKill)
		{
			UnityEngine.Object.DestroyImmediate(child);
		}
	
	}
	
	public static List<GameObject> GetAllChildren(this GameObject obj)
	{
		// Only direct children are collected, in transform order.
		List<GameObject> tempList = new List<GameObject>();
		
		foreach (Transform child in obj.transform)
		{
			tempList.Add(child.gameObject);	
		}
		
		return tempList;
	}
	
	
	/*
	 * Returns list of all GameObjects that have a tag the same as go's SeriesId
	 */
	public static List<GameObject> GetAllEntityTemplatesInSeries(this GameObject go)
	{
		// The SeriesId is used as a tag to query the template index, so this requires a
		// JuiceboxGameObjectComponent.
		return ServiceLocator.EntityTemplates.Index.GetEntitiesByTag(go.GetComponent<JuiceboxGameObjectComponent>().SeriesId);
	}
	
	public static string GetSeriesId(this GameObject go)
	{
		return go.GetComponent<JuiceboxGameObjectComponent>().SeriesId;
	}

    /*
     * Tween's alpha on all sprite children
     */
	public static void FadeOutChildren(this GameObject go)
	{
        // The object is activated first, then each direct child fades out over 0.25 seconds.
        go.SetActive(true);
		foreach(Transform child in go.transform)
		{
            TweenUtil.FadeOut(child.gameObject, 0.25f, 0, null);
		}
	}

    /*
     * Tween's alpha on all sprite children
     */
	public static void FadeInChildren(this GameObject go)
	{
		// Unlike FadeOutChildren, this does not activate the object first.
		foreach(Transform child in go.transform)
		{
			TweenUtil.FadeIn(child.gameObject, 0.25f, 0, null);
		}
	}
}
