/*
 * A component with no settings of its own; initialisation is left to the base.
 */
using System.Collections.Generic;

public class GuildManagementComponent : BaseComponent
{
	public GuildManagementComponent ()
	{
	}

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		base.InitializeComponent(entityName, componentData);
	}
}
