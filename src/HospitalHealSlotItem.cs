using UnityEngine;

public class HospitalHealSlotItem : MonoBehaviour 
{
	public HeroChiclet HeroChiclet;
	
	public UILabel NameLabel;
	public UILabel ClassLabel;
	public UILabel TimerLabel;
	public UILabel RushLabel;
	public UIProgressBar TimerBar;
	
	protected string heroEntityId;
	protected string hospitalEntityId;
	protected HospitalPopup ParentPopup;
	
	public void Init(string heroId, string hospitalId, HospitalPopup parent)
	{
		heroEntityId = heroId;
		hospitalEntityId = hospitalId;
		this.ParentPopup = parent;
		
		EntityPersistentData heroData = GameState.Player.Heroes[heroId];
		// fill out the data
		NameLabel.text = heroData.GetNameLabel();
		ClassLabel.text = heroData.GetLevelLabel();
		
		setHeroChiclet();
		
		// then update the initial rush cost and the timer and health value converage
		Update();
		TimerBar.SyncDisplayValue();
	}
	

	/// <summary>
	/// Seconds left = injury duration minus seconds elapsed since the bed's recorded start.
	/// Example: duration 600, start 1000, now 1250 gives 350. Returns 0 when there is no hero id or
	/// no bed for the hero.
	/// </summary>
	public string HeroEntityId
	{
		get { return heroEntityId; }
	}
	
	public double TimeLeft
	{
		// This value returns back the seconds remaining for healing
		get 
		{
			if (!string.IsNullOrEmpty(heroEntityId))
			{
				StatisticsData stats = GameState.Player.Heroes[heroEntityId].Stats;
				HospitalData hospital = GameState.Map.Fixtures[hospitalEntityId].Hospital;
				if(hospital.HospitalBeds.ContainsKey(heroEntityId))
				{
					// Server time is converted from milliseconds to seconds to match the bed start
					// value.
					double timeLeft = stats.InjuryDuration - (ServiceLocator.time.projectedServerTimeInMilliseconds/1000 - (double)hospital.HospitalBeds[heroEntityId]);
					
					return timeLeft;
				}
			}
			
			return 0;
		}
	}
	
	protected void setHeroChiclet()
	{
		HeroChiclet.Init(GameState.Player.Heroes[heroEntityId], true, false);
	}
	
	public void Update()
	{
		// Some checks for nulls
		if (!string.IsNullOrEmpty(heroEntityId)) 
		{
			// get the amount time left to heal
			double timeLeft = TimeLeft;
			
			// if there is still time left
			if (timeLeft > 0)
			{
				StatisticsData stats = GameState.Player.Heroes[heroEntityId].Stats;
				
				// reset the health bar
				TimerBar.value = 1-((float)timeLeft/(float)stats.InjuryDuration);
				
				// update the timer label to "new HH:MM:SS" format
				TimerLabel.text = Util.FormatTime(timeLeft, true);
				
				// and the rush timer to gem amount
				RushLabel.text = JB.LocWithParams( "heal_now_label", Hash.Create("quantity", ServiceLocator.PremiumCurrencyManager.GetGemCostForResource("e_resource_time_seconds", (int)timeLeft, false).ToString("N0")));
			}
			// no time left just reset the health AND remove the hero from the hospital
			else
			{
				// Runs every frame while time is up, so the parent's discharge must remove this
				// slot or tolerate repeated calls.
				ParentPopup.OnForceDischargeHero(heroEntityId);
			}
		}
	}
	
	public void OnRush()
	{
		ParentPopup.OnRushHero(heroEntityId);
	}

	
}
