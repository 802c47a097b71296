/*
 * Works out how much of a resource a harvester has built up since its last harvest and how fast it
 * is producing. With storage data, each stored resident hero's own harvest rate counts from the
 * later of the last harvest and the time that hero was stored. Without storage data, the
 * component's fixed HarvestRate applies. Times are in seconds, taken from the projected server
 * time in milliseconds.
 */
using System;
using System.Collections.Generic;

public class HarvestComponent : BaseComponent
{
    public string HarvestResource;
    public double HarvestCapacity;
    public double MinHarvestTime;
    public double HarvestRate;
    public HarvestComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);
    }

    public double GetCurrentHarvestValue(EntityPersistentData persistData)
    {
        double harvestValue = 0;
        // Seconds since the last harvest; this also caps the time any single hero can contribute.
        double totalHarvestTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0 - persistData.Harvest.LastHarvestTime;
        if (persistData.Storage != null)
        {
            foreach (string heroId in persistData.Storage.Residents)
            {
                // Residents not found among the player's heroes are skipped.
                if (GameState.Player.Heroes.ContainsKey(heroId))
                {
                    EntityPersistentData heroData = GameState.Player.Heroes[heroId];
                    StatisticsComponent heroStats = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId, false).GetComponent<StatisticsComponent>();
                    double currentHeroHarvestRate = heroStats.GetCurrentHarvestRate(heroData);
                    // Each hero counts only the time since it was stored, capped at the time since
                    // the last harvest, and is rounded down on its own: a rate of 0.5 over 15
                    // seconds adds 7.
                    harvestValue += Math.Floor(currentHeroHarvestRate * (Math.Min((ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0 - heroData.Stats.StorageTimestamp), totalHarvestTime)));
                }
            }
            harvestValue = Math.Max(harvestValue, 0);
            // The total is clamped to the range 0 to HarvestCapacity.
            harvestValue = Math.Min(harvestValue, this.HarvestCapacity);
        }
        else
        {
            // Without storage, a rate of 2 over 100 seconds with a capacity of 150 gives min(150,
            // 200) = 150.
            harvestValue = Math.Min(this.HarvestCapacity, Math.Floor(this.HarvestRate * totalHarvestTime));
        }
        return harvestValue;
    }

    public double GetCurrentHarvestRate(EntityPersistentData persistData)
    {
        double harvestRate = 0;
        double totalHarvestTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0 - persistData.Harvest.LastHarvestTime;
        if (persistData.Storage != null)
        {
            foreach (string heroId in persistData.Storage.Residents)
            {
                if (GameState.Player.Heroes.ContainsKey(heroId))
                {
                    EntityPersistentData heroData = GameState.Player.Heroes[heroId];
                    StatisticsComponent heroStats = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId, false).GetComponent<StatisticsComponent>();
                    double currentHeroHarvestRate = heroStats.GetCurrentHarvestRate(heroData);
                    // A hero stored after the last harvest has produced for only part of that
                    // time, so its rate becomes an average over the whole span: a rate of 4 while
                    // stored for 30 of 60 seconds counts as 2.
                    if (heroData.Stats.StorageTimestamp > persistData.Harvest.LastHarvestTime)
                    {
                        double harvestTotalForHero = currentHeroHarvestRate * ((ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0) - heroData.Stats.StorageTimestamp);
                        currentHeroHarvestRate = harvestTotalForHero / totalHarvestTime;
                    }
                    harvestRate += currentHeroHarvestRate;
                }
            }
            // A negative sum is raised to 0; unlike the value, the rate is not capped by capacity.
            harvestRate = Math.Max(harvestRate, 0);
        }
        else
        {
            harvestRate = this.HarvestRate;
        }
        return harvestRate;
    }
}
