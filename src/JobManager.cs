/*
 * Reads the entity templates tagged "jobgroup" and "job" to report which job groups are visible or
 * unlocked, and collects the reward names from each job's loot table into a forgeable-items list.
 * StartJob checks the job's daily cap and the building's energy, spends that energy, records the
 * job in the player's history, queues a StartJobTransaction and opens a JobCompletePopup.
 * HandleJobResult then grants the reward and passes it to that same popup, so it depends on a
 * StartJob that got past both checks. ResetJobTries charges premium currency at the master-tuning
 * refill cost, clears the job's history and queues a reset transaction. ShowJobsPopup looks for a
 * forge fixture on the active map and opens the jobs popup through it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class JobManager
{
	/// <summary>
	/// Only StartJob assigns this, and only after the cap and energy checks pass; HandleJobResult
	/// sends the result to whatever popup it holds.
	/// </summary>
	protected JobCompletePopup resultPop = null;
	protected JobsPopup jobPop = null;

	/// <summary>
	/// Stays null until Init or the first IsForgeable call. Each job's rewards are appended without
	/// removing duplicates, so one item can appear more than once.
	/// </summary>
	protected List<string> ForgeableItems = null;

	public JobManager()
	{

	}

	public void Init()
	{
		// Builds the list up front. If Init is skipped, IsForgeable still builds it lazily on
		// first use.
		initForgeableItems();
	}

	public List<string> GetVisibleJobGroups()
	{
		List<GameObject> groupObjects = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("jobgroup");
		List<string> ret = new List<string>();

		foreach(GameObject groupObject in groupObjects)
		{
			if(groupObject.HasComponent<JobGroupComponent>())
			{
				JobGroupComponent jgc = groupObject.GetComponent<JobGroupComponent>();
				// A group is listed only when its "Visible" requirements pass. Groups without a
				// JobGroupComponent are skipped.
				if(jgc.Requirements.Check("Visible").Success) ret.Add(groupObject.GetEntityTemplateId());
			}
		}
		return ret;
	}

	public List<string> GetActiveJobGroups()
	{
		List<GameObject> groupObjects = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("jobgroup");
		List<string> ret = new List<string>();

		foreach(GameObject groupObject in groupObjects)
		{
			if(groupObject.HasComponent<JobGroupComponent>())
			{
				JobGroupComponent jgc = groupObject.GetComponent<JobGroupComponent>();
				// A group with no "Locked" requirements is always included. Otherwise it is
				// included only when its "Locked" check succeeds.
				if(!jgc.Requirements.HasRequirements("Locked") || jgc.Requirements.Check("Locked").Success) ret.Add(groupObject.GetEntityTemplateId());
			}
		}
		return ret;
	}

	public List<string> GetAllJobs()
	{
		List<GameObject> jobs = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("job");
		List<string> result = new List<string>();

		for (int i = 0; i < jobs.Count; i++)
		{
			// Returns template ids in the order the index gives for the "job" tag.
			result.Add(jobs[i].GetEntityTemplateId());
		}

		return result;
	}

	public bool IsForgeable(string itemName)
	{
		if(ForgeableItems == null) initForgeableItems();
		return ForgeableItems.Contains(itemName);
	}

	public void initForgeableItems()
	{
		// Starts a new list on every call, so calling this again replaces the items rather than
		// adding to them.
		ForgeableItems = new List<string>();

		List<string> jobs = GetAllJobs();

		foreach(String jobName in jobs)
		{
			GameObject jobET = ServiceLocator.EntityTemplates.getEntityTemplateByName(jobName);
			JobComponent jobComponent = jobET.GetComponent<JobComponent>();
			// Each job names its loot table through JobComponent.LootTable, and that table is an
			// entity template of its own.
			GameObject lootTableET = ServiceLocator.EntityTemplates.getEntityTemplateByName(jobComponent.LootTable);

			if(!lootTableET.HasComponent<RollComponent>())
			{
				// A loot table without a RollComponent is logged and adds no items. The warning
				// names the job, not the loot table.
				GameLog.warn("ET: "+jobName+" doesnt have a RollComponent");
				continue;
			}

			RollComponent rollComponent = lootTableET.GetComponent<RollComponent>();
			List<string> jobRewards = rollComponent.GetRewardNames();
			ForgeableItems.AddRange(jobRewards);
		}
	}

	public bool ShowJobsPopup(string targetJob, bool closeAll = true)
	{
		// The forge can only be found in a MapScene. Any other active scene falls through to the
		// "no crypt" flyup and returns false.
		MapScene map = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		
		if (map != null)
		{
			foreach (InteractionController ic in map.FixtureControllers)
			{
				// Only the first fixture with a ForgeInteraction is used. The method returns
				// before any later forge is checked.
				if (ic != null && ic.gameObject.HasComponent<ForgeInteraction>())
				{
					// An upgrading forge shows an error flyup and stops the call. It does not go
					// on to look at other fixtures.
					if (ic.IsUpgrading())
					{
						ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_find_gear_upgrading"), FlyupTextBehavior.ERROR, "FlyupText");
						return false;
					}

					if(closeAll)
					{
						// With closeAll false, the forge popup opens on top of any popups already
						// showing.
						ServiceLocator.UIManager.CloseAllPopups(true);
					}

					ic.gameObject.GetComponent<ForgeInteraction>().ShowPopup(targetJob);
					return true;
				}
			}
		}

		ServiceLocator.UIManager.ShowFlyupText(JB.Loc("gear_link_no_crypt"), FlyupTextBehavior.DEFAULT, "FlyupText");
		return false;
	}

	/// <summary>
	/// Every job costs the same global RefillJobCost; jobEtId is not read.
	/// </summary>
	public double CostToResetJob(string jobEtId)
	{
		GameObject masterTuningET = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_master_tuning");
		double resetCost = masterTuningET.GetComponent<MasterTuningComponent>().RefillJobCost;
		return resetCost;
	}

	public bool ResetJobTries(string eId, string jobEtId)
	{
		GameObject masterTuningET = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_master_tuning");
		double resetCost = masterTuningET.GetComponent<MasterTuningComponent>().RefillJobCost;
		double cost = resetCost;
	
		if(GameState.Player.GetResourceValue("e_resource_premium") < cost)
		{
			Dictionary<string, int> outOfResources = new Dictionary<string, int>();
			// The (int) casts here and in the stats call drop any fraction, while GrantResource
			// deducts the full double.
			outOfResources["e_resource_premium"] = (int)cost;
			ServiceLocator.UIManager.ShowOutOfResource(outOfResources, "job", jobEtId, null, null, null, false);
			return false;
		}

		// The local deduction, HUD sync and history reset happen at once. The server hears about
		// the reset only through the transaction queued at the end.
		ServiceLocator.Stats.Purchase("jobs", "e_resource_premium", (int)cost, 1, "job", "rush");
		ServiceLocator.SoundManager.Rush();

		GameState.Player.GrantResource("e_resource_premium", -1 * cost);
		MapScene.SyncTownHUD();

		GameState.Player.ResetJobHistory(jobEtId);

		ResetJobTriesTransaction resetTransaction = new ResetJobTriesTransaction(eId, jobEtId);
		resetTransaction.queue();
		return true;
	}

	public void StartJob(string eId, string jobEtId, JobsPopup pop, bool isRepeat)
	{
		jobPop = pop;

		JobComponent jc = ServiceLocator.EntityTemplates.getEntityTemplateByName(jobEtId).GetComponent<JobComponent>();
		// Remaining tries are DailyCap minus the recorded history count. For example, cap 3 with 3
		// recorded gives 0, and the method returns with no popup and no feedback.
		int remaining = jc.DailyCap - GameState.Player.CheckJobHistory(jobEtId);

		if(remaining <= 0) {
			return;
		}

		// The dictionary indexer throws KeyNotFoundException if eId is not a fixture on the map.
		EntityPersistentData buildingData = GameState.Map.Fixtures[eId];
		GameObject buildingET = ServiceLocator.EntityTemplates.getEntityTemplateByName(buildingData.EntityTemplateId);
		BuildingEnergyComponent fuel = buildingET.GetComponent<BuildingEnergyComponent>();
		double amount = fuel.GetCurrentValue(buildingData);

		// Equal amounts are allowed. For example, cost 20 with 15 energy returns silently, while
		// cost 15 with 15 energy proceeds.
		if (jc.MaterialCost > amount)
		{
			return;
		}

		// Energy is spent by granting a negative amount, and the spend is tracked as a negative
		// "e_resource_votive" event.
		fuel.GrantEnergy(buildingData, -1 * jc.MaterialCost);
		ServiceLocator.EventManager.Track("e_resource_votive", (int)(-1 * jc.MaterialCost), "Jobs");
		GameState.Player.IncrementJobHistory(jobEtId);
		StartJobTransaction starttxn = new StartJobTransaction(eId, jobEtId);
		starttxn.queue();
		resultPop = ServiceLocator.UIManager.OpenPopupImmediate<JobCompletePopup>("JobCompletePopup", true, true);

		if(isRepeat) {
			// A repeat start opens the result popup without its open animation.
			resultPop.SkipOpenAnimation = true;
		}

		resultPop.Init(jobPop, eId, jobEtId);
	}

	public void HandleJobResult(string resultId)
	{
		// Each result grants exactly one unit of resultId, then passes the id to the popup from
		// the last StartJob.
		GameState.Player.GrantResource(resultId, 1.0);
		MapScene.SyncTownHUD();
		ServiceLocator.EventManager.Track(resultId, 1, "Jobs");
		resultPop.GetResult(resultId);
	}
}
