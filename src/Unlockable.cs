/*
 * Builds an Unlockable from a config dictionary: a template id, a localization key, an optional
 * quantity and a list of label elements. Labels is always a list after loading, and it is empty
 * when the key is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Unlockable {
	public string EntityTemplateId;
	public string LocalizationKey;

	//BACKWARDS_COMPAT: BEGIN
	public int LocalizationQuantity;
	//BACKWARDS_COMPAT: END

	public List<UnlockableElement> Labels;
	
	public Unlockable ()
	{
	}

	public static Unlockable loadFromConfig(Dictionary<string, object> data)
	{
		Unlockable u = new Unlockable();
		if (data.ContainsKey("EntityTemplateId")) {
			u.EntityTemplateId = data["EntityTemplateId"] as string;
		}

		if (data.ContainsKey("LocKey")) {
			u.LocalizationKey = data["LocKey"] as string;
		} 

		//BACKWARDS_COMPAT: BEGIN
		if (data.ContainsKey ("LocQuantity")){
			u.LocalizationQuantity = Convert.ToInt32 (data ["LocQuantity"]);
		}
		else {
			// A missing LocQuantity becomes -1, the same default each label uses for its own
			// quantity.
			u.LocalizationQuantity = -1;
		}
		//BACKWARDS_COMPAT: END

		u.Labels = new List<UnlockableElement>();
		// Labels must hold a list; a present key with any other value makes labels null and the
		// foreach throws.
		if (data.ContainsKey("Labels")) {
			var labels = data["Labels"] as List<object>;
			foreach(var l in labels) {
				var label = l as Dictionary<string, object>;
				var element = new UnlockableElement();
				element.LocalizationKey = label.SafeGetString("LocKey");
				element.LocalizationQuantity = label.SafeGetInt("LocQuantity", -1);

				u.Labels.Add(element);
			}
		}
		return u;
	}
}

[Serializable]
public class UnlockableElement {

	public string LocalizationKey;
	public int LocalizationQuantity;

}
