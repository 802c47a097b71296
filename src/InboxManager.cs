using System.Collections.Generic;

/// <summary>
/// The player's inbox (ServiceLocator.Inbox): the messages the login reply carried, and those the
/// game adds (an event grant split into its items). Claiming or cancelling takes a message out.
/// </summary>
public class InboxManager
{
	public List<InboxItem> CurrentItems = new List<InboxItem>();

	public int ItemCount
	{
		get { return this.CurrentItems.Count; }
	}

	public void Load(List<object> messages)
	{
		this.CurrentItems = new List<InboxItem>();
		foreach (object message in messages)
		{
			this.AddInboxItem(InboxItem.LoadFromServerData(message as Dictionary<string, object>));
		}
	}

	public void AddInboxItem(InboxItem item)
	{
		this.CurrentItems.Add(item);
	}
}
