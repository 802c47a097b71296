using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Component signifying that an entity can be an entry in a Roll script component's rolltable, and what roll tables it is in.
/// </summary>
public class RollComponent : BaseComponent
{
    
    public List<RollReward> PotentalRewards;

    public List<string> GetRewardNames()
    {
        List<string> names = new List<string>();

        foreach (RollReward item in PotentalRewards)
        {
            names.Add(item.Key);
        }
        return names;
    }
    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        
        base.InitializeComponent(entityName, componentData);


        if (componentData.ContainsKey("RollTables"))
        {
            PotentalRewards = new List<RollReward>();

            List<object> rolltables = componentData["RollTables"] as List<object>;

            if (rolltables != null)
            {
                for (int i = 0; i < rolltables.Count; i++)
                {
                    if (rolltables[i] is Dictionary<string, object>)
                    {
                        Dictionary<string, object> roll = rolltables[i] as Dictionary<string, object>;


                        List<object > content = roll.ContainsKey("Contents") ? roll["Contents"] as List<object> : null;
                        if (content != null)
                        {
                            for (int j = 0; j < content.Count; j++)
                            {
                                Dictionary<string, object > con = content[j] as Dictionary<string,object>;
                                if ((con != null) && (con.ContainsKey("Type")))
                                {
                                    if (con.ContainsKey("Key") || con.ContainsKey("Table"))
                                    {
                                        RollReward reward = new RollReward();
                                        reward.Type = con["Type"].ToString();
                                        if (con.ContainsKey("Key"))
                                        {
                                            reward.Key = con["Key"].ToString();
                                        }
                                        if (con.ContainsKey("Table"))
                                        {
                                            reward.Table = con["Table"].ToString();
                                        }
                                        if (con.ContainsKey("Quantity"))
                                        {
                                            reward.Quantity = System.Convert.ToInt32(con["Quantity"]);
                                        }
                                        else
                                        {
                                            reward.Quantity = 1;
                                        }

                                        if (con.ContainsKey("Evolve"))
                                        {
                                            reward.Evolve = System.Convert.ToInt32(con["Evolve"]);
                                        }
                                        else
                                        {
                                            reward.Evolve = 1;
                                        }

                                        if (con.ContainsKey("Promote"))
                                        {
                                            reward.Promote = System.Convert.ToInt32(con["Promote"]);
                                        }
                                        else
                                        {
                                            reward.Promote = 1;
                                        }
                                        PotentalRewards.Add(reward);
                                    }
                                }
                            } 
                        }
                    }
                }
            }
            
        }
    }
}

/// <summary>
/// A reward entry parsed from a roll table's contents: each has a type and either a key or a table to roll on.
/// </summary>

[System.Serializable]
public class RollReward 
{
    public string Type;  // Collectable Hero Choice Resource Consumable Equipment  all under the hood
    public string Key;   // Which entitytemplate does this reward represent
    public string Table; // Which Roll Table to roll on?
    public int Quantity; // The quantity to reward
    public int Evolve;   // The evolve level of the entity reward
    public int Promote;  // The promote level of the entity reward
}
