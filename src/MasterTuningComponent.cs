using System.Collections.Generic;

/// <summary>
/// The game's global tuning (template "e_master_tuning"): combat and stat factors, PvP costs and
/// times, injury times, storage capacities, guild sigil choices. Filled from the data by the
/// base initializer; Instance is the last one loaded.
/// </summary>
public class MasterTuningComponent : BaseComponent
{
	public static MasterTuningComponent Instance;

	public float AGIACMod = 1;
	public float STRACMod = 1;
	public float INTMRMod = 1;
	public float ATKSPDMod = 1;
	public float CRITICALSTRIKEMod = 1;
	public float MAXHPMod = 1;
	public float PATKMod = 1;
	public float POWERMod = 1;
	public float ARMORFactor;
	public float ARMORMod;
	public float DODGEMod;
	public float HEALINGMod;
	public float MAGICRESISTANCEFactor;
	public float MAGICRESISTANCEMod;
	public int CRITICALMultiplier;
	public float DISTANCEFallOffMod;
	public double TILEDFallOffMod;
	public float HEALINGHateMod;
	public float INCOMINGHateMod;
	public float INITIALHateMod;
	public float OUTGOINGHateMod;
	public int ENERGYMax;
	public float ComboChainTime;
	public List<float> ComboBonuses;
	public Dictionary<string, float> MPMods;

	public double PVPBattleTime;
	public double PVPChooseOpponentTime;
	public List<int> FindOpponentCosts;
	public List<int> OpponentFoodCosts;
	public InjuryTimeElement[] InjuryTimes;
	public StorageCapacityMapping[] StorageCapacities;
	public List<MaxRepeatQuestsPerLevelElement> MaxRepeatQuestsPerLevel;
	public List<string> AvailableRecipes;
	public List<string> SigilOptions;
	public List<string> SigilForegroundOptions;
	public List<string> SigilBackgroundColorOptions;
	public double RefillJobCost;
	public int ShopConfirmAmount;
	public int LNTimeFloor;
	public int LNQuantityFloor;
	public string RawTuning;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		base.InitializeComponent(entityName, componentData);
		MasterTuningComponent.Instance = this;
	}

	/// <summary>
	/// The magic power factor of a primary attribute (1 when not tuned).
	/// </summary>
	public float GetMPMod(string primaryAttribute)
	{
		float mod;
		return this.MPMods != null && primaryAttribute != null && this.MPMods.TryGetValue(primaryAttribute, out mod) ? mod : 1;
	}

	/// <summary>
	/// The damage bonus of a combo step; the first combo step is 2. No bonus past the table.
	/// </summary>
	public float GetComboBonus(int step)
	{
		int index = step - 2;
		return this.ComboBonuses != null && index >= 0 && index < this.ComboBonuses.Count ? this.ComboBonuses[index] : 0;
	}
}
