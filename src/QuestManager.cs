using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's running quests. Found as ServiceLocator.QuestManager. Counters kept per quest
/// template: "_completions" (times claimed) and "_completetime" (last claim, seconds).
/// </summary>
public class QuestManager
{
	protected int availableCount;
	protected Player countedFor;

	/// <summary>
	/// Available quests not yet started; counted again for a newly loaded player, or on request.
	/// </summary>
	public int NumberOfAvailableQuests
	{
		get
		{
			if (this.countedFor != GameState.Player)
			{
				this.RecalculateNumberOfAvailableQuests();
			}
			return this.availableCount;
		}
	}

	/// <summary>
	/// Quest templates (tag "quest") the player may see: running ones, and those passing "Visible"
	/// that were never claimed, or are repeat quests out of their cool down.
	/// </summary>
	public List<string> GetAvailableQuests()
	{
		List<string> ret = new List<string>();
		foreach (GameObject go in ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("quest"))
		{
			string etId = go.GetEntityTemplateId();
			QuestComponent quest = go.GetComponent<QuestComponent>();
			if (quest == null)
			{
				continue;
			}
			if (GameState.Player.GetQuestByEntityTemplateId(etId) != null || (quest.Requirements.Check("Visible").Success && (!this.IsQuestClaimed(etId) || this.IsRepeatReady(etId))))
			{
				ret.Add(etId);
			}
		}
		return ret;
	}

	protected bool IsRepeatReady(string etId)
	{
		if (!this.IsQuestRepeat(etId))
		{
			return false;
		}
		int coolDown = new QuestCollectionManager().CoolDownForQuestEtID(etId);
		return coolDown <= 0 || GameState.Player.GetCounterValue(etId + "_completetime") + coolDown <= QuestManager.Now;
	}

	public void RecalculateNumberOfAvailableQuests()
	{
		int count = 0;
		foreach (string etId in this.GetAvailableQuests())
		{
			if (GameState.Player.GetQuestByEntityTemplateId(etId) == null)
			{
				count++;
			}
		}
		this.availableCount = count;
		this.countedFor = GameState.Player;
	}

	public bool IsQuestRepeat(string questName)
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(questName);
		QuestComponent quest = template != null ? template.GetComponent<QuestComponent>() : null;
		return quest != null && quest.QuestCategory == "QuestRepeat";
	}

	public bool IsQuestClaimed(string id)
	{
		return GameState.Player.GetCounterValue(id + "_completions") > 0;
	}

	/// <summary>
	/// Started, its time up and its tasks met.
	/// </summary>
	public bool IsQuestComplete(string questId)
	{
		EntityPersistentData data = GameState.Player.GetQuestByEntityTemplateId(questId);
		if (data == null || data.Quest == null || data.Quest.StartTime <= 0)
		{
			return false;
		}
		QuestComponent quest = ServiceLocator.EntityTemplates.getEntityTemplateByName(questId).GetComponent<QuestComponent>();
		if (quest.GetTimeRemaining(data) > 0)
		{
			return false;
		}
		// Each task is checked against the progress counted for it (see HandleRequirementHook).
		Requirement[] tasks = quest.QuestTasks.Requirements;
		for (int i = 0; i < tasks.Length; i++)
		{
			Dictionary<string, object> vars = new Dictionary<string, object>();
			vars["Progress"] = i < data.Quest.Progress.Count ? data.Quest.Progress[i] : 0d;
			if (!tasks[i].Check(vars))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Counts amount towards the running quests' tasks of this requirement type on the target
	/// (e.g. the combat won); the template ids of the quests it counted for.
	/// </summary>
	public List<string> HandleRequirementHook(string requirementType, string target, int amount)
	{
		return this.AddProgress(requirementType, amount, counterName => counterName == target);
	}

	/// <summary>
	/// As HandleRequirementHook, for tasks naming the hero template of one of the heroes (entity
	/// ids), or naming none.
	/// </summary>
	public void HandleHeroRequirementHook(string requirementType, List<string> heroList, int amount)
	{
		this.AddProgress(requirementType, amount, counterName => string.IsNullOrEmpty(counterName) || heroList.Exists(id => GameState.Player.Heroes.ContainsKey(id) && GameState.Player.Heroes[id].EntityTemplateId == counterName));
	}

	protected List<string> AddProgress(string requirementType, int amount, Predicate<string> matches)
	{
		List<string> ret = new List<string>();
		foreach (EntityPersistentData data in GameState.Player.Quests.Values)
		{
			Requirement[] tasks = data.Quest != null ? this.Template(data).QuestTasks.Requirements : new Requirement[0];
			for (int i = 0; i < tasks.Length; i++)
			{
				if (tasks[i].Type == requirementType && matches(tasks[i].CounterName))
				{
					while (data.Quest.Progress.Count <= i)
					{
						data.Quest.Progress.Add(0d);
					}
					data.Quest.Progress[i] += amount;
					if (!ret.Contains(data.EntityTemplateId))
					{
						ret.Add(data.EntityTemplateId);
					}
				}
			}
		}
		return ret;
	}

	public bool IsQuestInProgress(string questEntityTemplateId)
	{
		EntityPersistentData data = GameState.Player.GetQuestByEntityTemplateId(questEntityTemplateId);
		return data != null && data.Quest != null && data.Quest.StartTime > 0 && !this.IsQuestComplete(questEntityTemplateId);
	}

	public bool HasQuestComplete()
	{
		foreach (EntityPersistentData data in GameState.Player.Quests.Values)
		{
			if (this.IsQuestComplete(data.EntityTemplateId))
			{
				return true;
			}
		}
		return false;
	}

	public bool HasQuestInProgress()
	{
		return this.NextToComplete() != null;
	}

	/// <summary>
	/// The running quest whose time ends first, or null.
	/// </summary>
	protected EntityPersistentData NextToComplete()
	{
		EntityPersistentData next = null;
		int best = int.MaxValue;
		foreach (EntityPersistentData data in GameState.Player.Quests.Values)
		{
			if (!this.IsQuestInProgress(data.EntityTemplateId))
			{
				continue;
			}
			int left = this.Template(data).GetTimeRemaining(data);
			if (left < best)
			{
				best = left;
				next = data;
			}
		}
		return next;
	}

	protected QuestComponent Template(EntityPersistentData data)
	{
		return ServiceLocator.EntityTemplates.getEntityTemplateByName(data.EntityTemplateId).GetComponent<QuestComponent>();
	}

	/// <summary>
	/// Seconds until the next running quest ends; 0 when none runs.
	/// </summary>
	public int GetTimeTilNextComplete()
	{
		EntityPersistentData next = this.NextToComplete();
		return next == null ? 0 : Mathf.Max(0, this.Template(next).GetTimeRemaining(next));
	}

	public string GetNextCompleteName()
	{
		EntityPersistentData next = this.NextToComplete();
		return next == null ? string.Empty : next.EntityTemplateId;
	}

	/// <summary>
	/// Fraction of the next running quest's time gone, e.g. 30 s left of 120 s gives 0.75.
	/// </summary>
	public float GetNextCompletePercentDone()
	{
		EntityPersistentData next = this.NextToComplete();
		if (next == null)
		{
			return 0f;
		}
		QuestComponent quest = this.Template(next);
		return quest.QuestDuration <= 0 ? 1f : 1f - (float)quest.GetTimeRemaining(next) / quest.QuestDuration;
	}

	/// <summary>
	/// Starts the quest with the heroes now, here and on the server, and runs its OnStart
	/// triggers (its narration). False when it runs already, no hero or a busy hero is sent, or
	/// its Start requirements fail.
	/// </summary>
	public bool StartQuest(string questTemplateId, List<string> heroes)
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(questTemplateId);
		QuestComponent quest = template.GetComponent<QuestComponent>();
		if (GameState.Player.GetQuestByEntityTemplateId(questTemplateId) != null || heroes.Count == 0 || !heroes.TrueForAll(GameState.Player.IsHeroAvailable) || !quest.Requirements.Check("Start").Success)
		{
			return false;
		}
		quest.Requirements.Process("Start");
		EntityPersistentData data = new EntityPersistentData();
		data.EntityId = System.Guid.NewGuid().ToString("N");
		data.EntityTemplateId = questTemplateId;
		data.Quest = new QuestData();
		data.Quest.StartTime = QuestManager.Now;
		data.Quest.Heroes = new List<string>(heroes);
		GameState.Player.Quests[data.EntityId] = data;
		new StartQuestTransaction(data).queue();
		this.RecalculateNumberOfAvailableQuests();
		ServiceLocator.TriggerManager.HandleTrigger(template, TriggerComponent.TRIGGER_ON_START);
		return true;
	}

	/// <summary>
	/// Finishes the player's quest (entity id): a quest still running is rushed first (see
	/// RushQuest), then its rewards are granted. False when it could not be finished.
	/// </summary>
	public bool CompleteQuest(string entityId, bool skipConfirm, bool free)
	{
		EntityPersistentData data;
		if (!GameState.Player.Quests.TryGetValue(entityId, out data))
		{
			return false;
		}
		bool notEnoughMedals;
		if (!this.IsQuestComplete(data.EntityTemplateId) && !this.RushQuest(entityId, skipConfirm, free, null, out notEnoughMedals))
		{
			return false;
		}
		this.GrantQuestRewards(entityId);
		this.RecalculateNumberOfAvailableQuests();
		return true;
	}

	/// <summary>
	/// Grants the quest's Rewards, counts the claim, and ends the quest (its heroes are free), here
	/// and on the server.
	/// </summary>
	public void GrantQuestRewards(string questId)
	{
		EntityPersistentData data;
		if (!GameState.Player.Quests.TryGetValue(questId, out data))
		{
			return;
		}
		QuestComponent quest = this.Template(data);
		if (quest.Rewards != null)
		{
			foreach (KeyValuePair<string, double> reward in quest.Rewards)
			{
				GameState.Player.GrantResource(reward.Key, reward.Value);
			}
		}
		GameState.Player.incrementCounter(data.EntityTemplateId + "_completions");
		GameState.Player.SetCounterValue(data.EntityTemplateId + "_completetime", QuestManager.Now);
		GameState.Player.Quests.Remove(questId);
		new CompleteQuestTransaction(questId, data.EntityTemplateId, quest.Rewards).queue();
		if (ServiceLocator.UIManager != null && ServiceLocator.UIManager.TownHUD != null)
		{
			ServiceLocator.UIManager.TownHUD.SyncHUD(false);
		}
	}

	protected static int Now
	{
		get { return (int)(ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0); }
	}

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
		if (!free)
		{
			new RushTransaction("quest", entityId, remaining).queue();
		}
		return true;
	}
}
