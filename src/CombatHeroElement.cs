/*
 * Serializable record of one hero in combat: identity, level, evolution, hair type, commander
 * flag, a list of traits, and fourteen double stat bonuses. LoadStatsBonus fills the bonuses from
 * a string-keyed dictionary, and nothing else here reads or changes the fields.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CombatHeroElement
{
	public CombatHeroElement ()
	{
	}

	public string	ID;
	public string	Name;
	public int 		Level;
	public int 		Evolve;
	public int      HairType;
	public bool    	IsCommander;
	
	/// <summary>
	/// The constructor does not set Traits, so it stays null until a caller assigns it.
	/// </summary>
	public List<CombatTraitElement> Traits;
	
	public double 	StrengthBonus; // Модификатор Силы
	public double 	AgilityBonus; // Модификатор Ловкости
	public double 	IntellectBonus; // Модификатор Интеллекта
	public double 	PhysicalAttackBonus; //PhysicalAttack
	public double 	ArmorBonus; // Модификатор Брони
	public double 	MagicResistanceBonus; // Модификатор МаГ.Защиты
	public double 	CriticalStrikeBonus; // Модификатор Хт. Крита
	public double 	MagicPowerBonus; // Модификатор МаГ.
	public double 	DodgeBonus; // Модификатор Уклонения
	public double 	ArmorPenetrationBonus; // Модификатор Прон.Брони
	public double	SpellPenetrationBonus; // Модификатор Прон.МаГ.
	public double 	LifeStealBonus; // Модификатор Лайфстила
	public double	HealingPowerBonus; // Модификатор Целительной Мощи
	public double	HitPointsBonus; // Модификатор Хитов

	/// <summary>
	/// Overwrites all fourteen bonus fields on every call. Each key is the field name without its
	/// Bonus suffix, and each lookup goes through SafeGetInt with 0 as its fallback. For example,
	/// "Strength" sets StrengthBonus.
	/// </summary>
	public void LoadStatsBonus(Dictionary<string, object> componentData)
	{
		StrengthBonus = componentData.SafeGetInt ("Strength", 0);
		AgilityBonus = componentData.SafeGetInt ("Agility", 0);
		IntellectBonus = componentData.SafeGetInt ("Intellect", 0);
		PhysicalAttackBonus = componentData.SafeGetInt ("PhysicalAttack", 0);
		ArmorBonus = componentData.SafeGetInt ("Armor", 0);
		MagicResistanceBonus = componentData.SafeGetInt ("MagicResistance", 0);
		CriticalStrikeBonus = componentData.SafeGetInt ("CriticalStrike", 0);
		MagicPowerBonus = componentData.SafeGetInt ("MagicPower", 0);
		DodgeBonus = componentData.SafeGetInt ("Dodge", 0);
		ArmorPenetrationBonus = componentData.SafeGetInt ("ArmorPenetration", 0);
		SpellPenetrationBonus = componentData.SafeGetInt ("SpellPenetration", 0);
		LifeStealBonus = componentData.SafeGetInt ("LifeSteal", 0);
		HealingPowerBonus = componentData.SafeGetInt ("HealingPower", 0);
		HitPointsBonus = componentData.SafeGetInt ("HitPoints", 0);
	}

}
