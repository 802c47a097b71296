/*
 * Serializable data pairing Start and End integers with a LootTable string; nothing checks their
 * order.
 */
using System;
using UnityEngine;

[Serializable]
public class EventReward
{
  public int Start;

  public int End;

  public string LootTable;
}
