/*
 * Plain serializable data holding three integer levels, with no logic or validation.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyBonusParams
{
  public int StartingLevel;

  public int EvolveLevel;

  public int EquipmentLevel;
}
