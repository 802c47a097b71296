using UnityEngine;

/// <summary>
/// The player's running quests. Found as ServiceLocator.QuestManager.
/// </summary>
public class QuestManager
{
	/// <summary>
	/// Finishes the running quest now for the gems its time left costs. notEnoughMedals tells a
	/// player short of gems from a quest that is unknown or already done.
	/// </summary>
	public bool RushQuest(string entityId, bool skipConfirm, bool free, object extraData, out bool notEnoughMedals)
	{
		notEnoughMedals = false;
		EntityPersistentData quest;
		if (!GameState.Player.Quests.TryGetValue(entityId, out quest) || quest.Quest == null)
		{
			return false;
		}
		QuestComponent component = ServiceLocator.EntityTemplates.getEntityTemplateByName(quest.EntityTemplateId).GetComponent<QuestComponent>();
		int remaining = component.GetTimeRemaining(quest);
		if (remaining <= 0)
		{
			return false;
		}
		if (!free && !HeroManager.PayGemsForTime(remaining))
		{
			notEnoughMedals = true;
			return false;
		}
		quest.Quest.StartTime -= remaining;
		return true;
	}

	/// <summary>Seconds until the soonest running quest completes; 0 with none running.</summary>
	public int GetTimeTilNextComplete()
	{
		EntityPersistentData next = this.NextToComplete();
		return next == null ? 0 : TimeRemaining(next);
	}

	/// <summary>The template id of the soonest running quest to complete.</summary>
	public string GetNextCompleteName()
	{
		EntityPersistentData next = this.NextToComplete();
		return next == null ? string.Empty : next.EntityTemplateId;
	}

	private EntityPersistentData NextToComplete()
	{
		EntityPersistentData next = null;
		foreach (EntityPersistentData quest in GameState.Player.Quests.Values)
		{
			if (quest.Quest != null && TimeRemaining(quest) > 0 && (next == null || TimeRemaining(quest) < TimeRemaining(next)))
			{
				next = quest;
			}
		}
		return next;
	}

	private static int TimeRemaining(EntityPersistentData quest)
	{
		return ServiceLocator.EntityTemplates.getEntityTemplateByName(quest.EntityTemplateId).GetComponent<QuestComponent>().GetTimeRemaining(quest);
	}
}
