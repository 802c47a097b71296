/*
 * Shows one of the forge's jobs at a time and lets the player start it or reset its tries. Init
 * builds the job list, picks the starting index from the target and calls Refresh, which redraws
 * the labels for jobs[index]. OnNextJob cycles the index, and the start and reset handlers redraw
 * after calling JobManager. The popup passes itself to StartJob, and JobCompletePopup.GetResult
 * calls Refresh on it once a result arrives.
 */
using System.Collections.Generic;

/// <summary>
/// The forge's jobs: one job shown at a time (the target's, when opened for a job or for an item
/// a job can award), with the tries left today and the forge's fuel; Start runs it.
/// </summary>
public class JobsPopup : PopupBehavior
{
	public UILabel JobLabel;
	public UILabel TriesLabel;
	public UILabel FuelLabel;

	protected string eId;
	protected List<string> jobs;
	protected int index;

	public string CurrentJob { get { return this.jobs.Count > 0 ? this.jobs[this.index] : null; } }

	public void Init(string eId, string target)
	{
		this.eId = eId;
		this.jobs = new List<string>();
		List<string> groups = ServiceLocator.JobManager.GetActiveJobGroups();
		ForgeComponent forge = ServiceLocator.EntityTemplates.getEntityTemplateByName(GameState.Map.Fixtures[eId].EntityTemplateId).GetComponent<ForgeComponent>();
		// A forge with no JobGroups sees every job; one that names groups sees them only if one is
		// active, else the list stays empty and jobs_none shows.
		if (forge.JobGroups == null || forge.JobGroups.Exists(groups.Contains))
		{
			this.jobs = ServiceLocator.JobManager.GetAllJobs();
		}
		this.index = 0;
		// A null target leaves the first job shown; otherwise the first job that is the target, or
		// whose loot table can award it, wins.
		for (int i = 0; i < this.jobs.Count && target != null; i++)
		{
			JobComponent job = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.jobs[i]).GetComponent<JobComponent>();
			RollComponent loot = ServiceLocator.EntityTemplates.getEntityTemplateByName(job.LootTable).GetComponent<RollComponent>();
			if (this.jobs[i] == target || (loot != null && loot.GetRewardNames().Contains(target)))
			{
				this.index = i;
				break;
			}
		}
		this.Refresh();
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void Refresh()
	{
		string jobEtId = this.CurrentJob;
		if (jobEtId == null)
		{
			this.JobLabel.text = JB.Loc("jobs_none");
			this.TriesLabel.text = this.FuelLabel.text = string.Empty;
			return;
		}
		JobComponent job = ServiceLocator.EntityTemplates.getEntityTemplateByName(jobEtId).GetComponent<JobComponent>();
		EntityPersistentData building = GameState.Map.Fixtures[this.eId];
		BuildingEnergyComponent fuel = ServiceLocator.EntityTemplates.getEntityTemplateByName(building.EntityTemplateId).GetComponent<BuildingEnergyComponent>();
		this.JobLabel.text = JB.Loc(jobEtId, "Items");
		// Tries left is the daily cap less today's runs: a cap of 3 with 1 run shows 2 of 3.
		this.TriesLabel.text = JB.LocWithParams("jobs_tries_left", Hash.Create("tries", (job.DailyCap - GameState.Player.CheckJobHistory(jobEtId)).ToString(), "cap", job.DailyCap.ToString()));
		this.FuelLabel.text = JB.LocWithParams("jobs_fuel", Hash.Create("fuel", fuel.GetCurrentValue(building).ToString("N0"), "cost", job.MaterialCost.ToString("N0")));
	}

	public void OnNextJob()
	{
		if (this.jobs.Count > 0)
		{
			// Wraps around: with 3 jobs, index 2 goes to 0.
			this.index = (this.index + 1) % this.jobs.Count;
			this.Refresh();
		}
	}

	public void OnStartClick()
	{
		if (this.CurrentJob != null)
		{
			ServiceLocator.JobManager.StartJob(this.eId, this.CurrentJob, this, false);
			this.Refresh();
		}
	}

	public void OnResetClick()
	{
		// Labels are redrawn only when JobManager reports the reset went through.
		if (this.CurrentJob != null && ServiceLocator.JobManager.ResetJobTries(this.eId, this.CurrentJob))
		{
			this.Refresh();
		}
	}
}
