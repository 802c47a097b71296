/*
 * Stores loot icon settings and an Open string. On initialization it flattens every roll's
 * Contents into one Rolls list of strings. Rolls stays null when no roll dictionary is found, and
 * rolls that are not dictionaries are skipped.
 */
using System;
using System.Collections.Generic;

public class LootComponent: BaseComponent {

	// Constants ----------
	public const string DEFER_OPEN = "Defer";
	public const string INSTANT_OPEN = "Immediate";

    // Members ------------
    public string Icon;
    public string IconOver;
    public double IconXOffset;
    public double IconYOffset;
    public List<string> Rolls;
	public string Open;

    /// <summary>
    /// Rolls collects the contents of every roll dictionary, in order. String entries are added
    /// directly; dictionary entries add their Params EntityTemplateId.
    /// </summary>
    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);

        if (componentData.ContainsKey("Rolls"))
        {
            List<object> contentsArr = componentData["Rolls"] as List<object>;

            if (contentsArr != null)
            {
                for (int i = 0; i < contentsArr.Count; ++i)
                {
                    if (contentsArr[i] is Dictionary<string, object>)
                    {
                        Dictionary<string, object> rollDict = contentsArr[i] as Dictionary<string, object>;
                        List<object> rollContents = rollDict["Contents"] as List<object>;

                        if (rollDict != null)
                        {
                            Rolls = Rolls ?? new List<string>();
                            for (int j = 0; j < rollContents.Count; j++)
                            {
                                if (rollContents[j] is String)
                                {
                                    Rolls.Add(rollContents[j] as String);
                                }
                                else
                                {
                                    var itemDict = rollContents[j] as Dictionary<string, object>;

                                    if (itemDict != null)
                                    {
                                        if (itemDict.ContainsKey("Params"))
                                        {
                                            var paramDict = itemDict["Params"] as Dictionary<string, object>;
                                            if (paramDict != null)
                                            {
                                                if (paramDict.ContainsKey("EntityTemplateId"))
                                                {
                                                    Rolls.Add(paramDict["EntityTemplateId"] as string);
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
        }

    }
}
