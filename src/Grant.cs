using System.Collections.Generic;

/// <summary>
/// Something given to the player: GrantType (e.g. "ResourceGrant") of Value of the template
/// EntityTemplateId; RefillAmount is the fraction of the cap that a refill grant fills. Data:
/// { field name: value }.
/// </summary>
public class Grant
{
	public string GrantType;
	public string EntityTemplateId;
	public double Value;
	public double RefillAmount;
	public string Source;
	public string SourceId;

	public static Grant FromData(Dictionary<string, object> data)
	{
		Grant grant = new Grant();
		if (data != null)
		{
			BaseComponent.Fill(grant, data);
		}
		return grant;
	}
}
