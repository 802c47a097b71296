using System;
using System.Collections.Generic;
using UnityEngine;

public class Slot
{	
	public GameObject CharacterChiclet;
	public int CaptureAttempts = 0;

	/// <summary>
	/// The value is held in a SecureDictionary keyed by EntityId; the getter needs that dictionary
	/// to exist.
	/// </summary>
	public int CurrentHp
	{
		get {
			return SecureDict.getIntVal("currentHp");
		}
		
		set {
			// Zero or less marks the slot to sort as dead, which is kept in step with every HP
			// write.
			if (value <= 0) {
				SortAsDead = true;
			} else {
				SortAsDead = false;
			}
			// Created lazily so HP can be set before any load call.
			if (SecureDict == null) {
				SecureDict = new SecureDictionary (EntityId);
			}
			SecureDict.setIntVal ("currentHp", value);
			m_currentHP = SecureDict.getIntVal("currentHp");
		}
	}

	public bool Alive 
	{ 
		get	{ return CurrentHp > 0; } 
	}

	public int TeamId;
	public bool AnimAttacking;
	public int Direction;
	// board position
	public int gridI;
	public int gridJ;

	// home position (where the unit should stand in a non-attack context)
	public float HomeX;
	public float HomeY;

	private SecureDictionary SecureDict;
	private int m_currentHP;

	public int MaxHp;
	public bool ShowFilledHealthBar;
	public int TransientDamage;

	//The actor used in this round's combat.
	public int ActorId;

	public bool RenderingIntroTween = false;

	public List<Grant> DropGrants = new List<Grant>();
	public GameObject EntityInstance {
		get {
			return m_entityInstance;
		}

		set {
			m_entityInstance = value;
		}
	}

	public int Level {
		// Needs an entity instance with a LevelUpComponent attached.
		get {
			return m_entityInstance.GetComponent<LevelUpComponent> ().CurrentLevel;
		}
	}

	//Attributes used for visual display customization
	public const string VISUAL_BOSS = "boss";
	public string VisualTreatment;
	public string EntityId; //This id references a json object that is secured

	//The little folder of data that the server sends that we need to tell them
	//how to derive
	public Dictionary<string, object> LootItem;

	public float GetRigScaleWithVisualTreatment()
	{
		// Boss treatment scales the rig by 1.5; anything else uses 1.
		return (VisualTreatment == VISUAL_BOSS) ? 1.5f : 1.0f;
	}

	public string RarityAbbrvFull {
		get {
			return null;
		}
	}
	
	public string ClassName {
		get {
			return m_entityInstance.GetComponent<StatisticsComponent>().ClassFriendlyName;
		}
	}

	//The animation to show when this slot jas finished all other animations this round.
	public string ActiveIdleAnimation;

	//How high to lift the pivot when we die.
	private int deathPivot;

	//Sort as dead instead of by the grid
	public bool SortAsDead;

	public void loadFromServerData(Dictionary<string, object> data)
	{
		EntityId = data ["entityId"] as string;
		if (SecureDict == null) {
			SecureDict = new SecureDictionary(EntityId);
		}

		if (data.ContainsKey ("maxHP"))
		{
			MaxHp = Convert.ToInt32 (data ["maxHP"]);
			// Setting HP through the property also resets SortAsDead and the secured copy; actorId
			// must be present whenever maxHP is.
			CurrentHp = MaxHp;
			ActorId = Convert.ToInt32 (data ["actorId"]);
		}

		if (data.ContainsKey ("VisualTreatment")) {
			VisualTreatment = data["VisualTreatment"].ToString();
		}


		if (data.ContainsKey ("lootData")) {
			LootItem = data.GetSubtree ("lootData");
		}

		//using JB server side flag (backwards logic)
		if (data.ContainsKey ("showFilledHealthBar")) {
			ShowFilledHealthBar = Convert.ToBoolean (data["showFilledHealthBar"]);
		} else {
			ShowFilledHealthBar = true;
		}
	}

	public void loadFromEntity(GameObject entity)
	{
		EntityId = entity.GetEntityId ();
		if (SecureDict == null) {
			SecureDict = new SecureDictionary(EntityId);
		}
		EntityInstance = entity;
	}

	public GameObject m_entityInstance;

	public Vector3 CharacterCenter 
	{ 
		get { 
			// Y is center of health bar
			Vector3 center = new Vector3 (HomeX, HomeY, 0);
			// Both directions lift the point by 100 units.
			center.y += (Direction == 1) ? 100 : 100;
			center.z = 0;
			return center;
		} 
	}

	public StatisticsComponent Stats
	{
		get {
			return EntityInstance.GetComponent<StatisticsComponent> ();
		}
	}

	public float HealthPercentage
	{
		get {
			// MaxHp of 0 gives infinity or NaN rather than an exception.
			return (float)CurrentHp / (float)MaxHp;
		}
	}

	public CharacterAudioComponent CharacterAudio
	{
		get {
			return EntityInstance.GetComponent<CharacterAudioComponent> ();
		}
	}

	public void Describe()
	{
		GameLog.debug ("================");
		GameLog.debug ("Slot");
		GameLog.debug ("================");
	}

	public bool IsPlayerOwned = false;
}
