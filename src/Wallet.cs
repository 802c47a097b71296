/*
 * Holds balances by resource name, loaded from server data and filtered by entity template tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Wallet
{
    public Dictionary<string, double> Values;
    
    public Wallet() {
        Values = new Dictionary<string, double>();
    }
    
    public void loadFromServerData(Dictionary<string, object> data)
    {
        foreach (KeyValuePair<string, object> entry in data) {
            // Add throws ArgumentException if the key is already present, so loading twice into
            // the same wallet fails on the first repeated name.
            this.Values.Add(entry.Key, Convert.ToDouble(entry.Value));
        }
    }

    public void DebugPrint() {
        string s = "Wallet::DebugPrint() : ";
        
        foreach (KeyValuePair<string, double> entry in this.Values) {
            s += entry.Key + ": " + entry.Value.ToString() + "  ";
        }

        GameLog.info(s);
    }

    public Dictionary<string, double> GetCardPacks()
    {
        var out_entities = new Dictionary<string, double>();
        foreach(var wallet in Values)
        {
            // Names with no entity template are skipped. Of the rest, only balances whose template
            // carries the currencypack tag are returned, with their amounts unchanged.
            var template = ServiceLocator.EntityTemplates.getEntityTemplateByName(wallet.Key, false);
            if (template != null)
            {
                var jbcomp = template.GetComponent<JuiceboxGameObjectComponent>();
                if (jbcomp != null && jbcomp.Tags.Contains("currencypack"))
                {
                    out_entities.Add(wallet.Key, wallet.Value);
                }
            }
        }
        return out_entities;
    }
}
