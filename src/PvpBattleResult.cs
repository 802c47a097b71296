/*
 * Summarizes one finished PvP battle: the names and ids of both sides, loot totals, trophy
 * changes, stars, timestamp, flags and extra rewards. CreateFromData builds it from a loosely
 * typed dictionary and copies each key only when present. Fields whose keys are absent keep the
 * defaults null, 0 or false, except the two names, which fall back to "Another player".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PvpBattleResult
{
    public string AttackerName;
    public string DefenderName;
    public string AttackerId;
    public string DefenderId;
    public int TotalCoins;
    public int TotalMaterials;
    public int AttackerTrophyDelta;
    public int DefenderTrophyDelta;
    public int VictoryStars;
    public int LastPower;
    public double BattleTimestamp;
    public bool WasDefended;
    public bool HasBeenRevenged;
    public Dictionary<string,int> ExtraRewards = new Dictionary<string, int>();

    public PvpBattleResult ()
    {
    }

    /// <summary>
    /// Numeric values pass through Convert, so strings and floating-point numbers are accepted, and
    /// a value that cannot convert throws. Convert.ToInt32 rounds halves to even, so 2.5 becomes 2
    /// and 3.5 becomes 4.
    /// </summary>
    public static PvpBattleResult CreateFromData(Dictionary<string, object> data)
    {
        PvpBattleResult result = new PvpBattleResult();

        if(data.ContainsKey("AttackerId"))
        {
            result.AttackerId = data["AttackerId"].ToString();
        }

        if(data.ContainsKey("HasBeenRevenged"))
        {
            result.HasBeenRevenged = Convert.ToBoolean(data["HasBeenRevenged"]);
        }
        else
        {
            result.HasBeenRevenged = false;
        }

        if(data.ContainsKey("DefenderId"))
        {
            result.DefenderId = data["DefenderId"].ToString();
        }

        if(data.ContainsKey("AttackerName"))
        {
            result.AttackerName = data["AttackerName"].ToString();
        }
        else
        {
            result.AttackerName = "Another player";
        }

        if(data.ContainsKey("DefenderName"))
        {
            result.DefenderName = data["DefenderName"].ToString();
        }
        else
        {
            result.DefenderName = "Another player";
        }

        if(data.ContainsKey("TotalCoins"))
        {
            result.TotalCoins = Convert.ToInt32(data["TotalCoins"]);
        }

        if(data.ContainsKey("TotalMaterials"))
        {
            result.TotalMaterials = Convert.ToInt32(data["TotalMaterials"]);
        }

        if(data.ContainsKey("AttackerTrophyDelta"))
        {
            result.AttackerTrophyDelta = Convert.ToInt32(data["AttackerTrophyDelta"]);
        }

        if(data.ContainsKey("DefenderTrophyDelta"))
        {
            result.DefenderTrophyDelta = Convert.ToInt32(data["DefenderTrophyDelta"]);
        }

        if(data.ContainsKey("VictoryStars"))
        {
            result.VictoryStars = Convert.ToInt32(data["VictoryStars"]);
        }

        if(data.ContainsKey("BattleTimestamp"))
        {
            result.BattleTimestamp = Convert.ToDouble(data["BattleTimestamp"]);
        }

        if(data.ContainsKey("WasDefended"))
        {
            result.WasDefended = Convert.ToBoolean(data["WasDefended"]);
        }

        if(data.ContainsKey("LastPower"))
        {
            result.LastPower = Convert.ToInt32(data["LastPower"]);
        }

        // ExtraRewards is rebuilt here so it is always a non-null dictionary, and it is empty when
        // the key is missing or its subtree is null.
        result.ExtraRewards = new Dictionary<string, int>();
        if(data.ContainsKey("ExtraRewards"))
        {
            Dictionary<string, object> rewards = data.GetSubtree("ExtraRewards");
            if(rewards != null)
            {
                foreach(KeyValuePair<string, object> reward in rewards)
                {
                    // Each reward amount is converted to int under the same rules as the other
                    // numeric fields.
                    result.ExtraRewards[reward.Key] = Convert.ToInt32(reward.Value);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// True once at least one reward entry was read, whatever its amount, so a reward of 0 still
    /// counts.
    /// </summary>
    public bool HasExtraRewards
    {
        get
        {
            return ExtraRewards.Keys.Count > 0;
        }
    }
}
