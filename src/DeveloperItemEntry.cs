using UnityEngine;

/// <summary>
/// One option row of the developer panels: a click sends the option's key as a message to the
/// panel that made it, which has one method per key.
/// </summary>
public class DeveloperItemEntry : MonoBehaviour
{
	public UILabel Label;
	public UILabel Description;
	private GameObject target;
	private string key;

	public void Init(GameObject target, string key, string label, string description)
	{
		this.target = target;
		this.key = key;
		this.Label.text = label;
		this.Description.text = description;
	}

	public void OnClick()
	{
		this.target.SendMessage(this.key);
	}
}
