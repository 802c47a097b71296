/// <summary>
/// Plain record of one attack's damage outcome: its amounts, roll and critical flag, and both
/// actors' ids.
/// </summary>
public class AttackDamageDetails
{
	public bool WasCritical { get; set; }

	public int BaseAmount { get; set; }

	public int FinalAmount { get; set; }

	public float VarianceRoll { get; set; }

	public int AttackerActorId { get; set; }

	public int VictimActorId { get; set; }

	public string StatEffected { get; set; }
}
