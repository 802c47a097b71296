/*
 * Loads level XP curves from entity templates and converts between XP totals and levels. init
 * loads only the account and hero curves into LevelDistances. getCurve, getTarget and
 * getHitRateForLevel read other public dictionaries that init does not fill, and throw when the
 * requested entry is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GrowthCurveManager
{
    public Dictionary<string, TargetValue> LoadedTargets = new Dictionary<string, TargetValue>();
    public Dictionary<string, TargetValue> LoadedHitRates = new Dictionary<string, TargetValue>();
    public Dictionary<string, GrowthCurve> LoadedCurves = new Dictionary<string, GrowthCurve>();
    public Dictionary<string, Dictionary<int, int>> LevelDistances = new Dictionary<string, Dictionary<int, int>>();

    public void init()
    {
		LoadLevels ();
    }

	public void LoadLevels()
	{
		LoadNamedLevelCurve ("e_level_account");
		LoadNamedLevelCurve ("e_level_hero");
	}

	public void LoadNamedLevelCurve(string name)
	{
		GameObject levelEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(name);
		LevelCurveComponent levelComponent = levelEntity.GetComponent<LevelCurveComponent>();
		
		// Reloading a curve replaces its table; a level listed twice keeps the later XP value.
		LevelDistances[name] = new Dictionary<int, int>();
		
		for( int i = 0; i < levelComponent.CurveData.Length; i++)
		{
			int level = levelComponent.CurveData[i].Level;
			int xp = levelComponent.CurveData[i].XP;
			
			LevelDistances[name][level] = xp;
		}
	}
	
	public int GetXpRequiredForAccountLevel(int level)
	{
		return GetXpRequiredForLevel ("e_level_account", level);
	}
	
	public int GetXpRequiredForHeroLevel(int level)
	{
		return GetXpRequiredForLevel ("e_level_hero", level);
	}

	public int GetXpRequiredForLevel(string curveName, int level)
	{
		// Unknown levels give 0; a curve name that was never loaded throws KeyNotFoundException
		// from the dictionary indexer.
		if(!LevelDistances[curveName].ContainsKey(level))
		{
			return 0;
		}
		else
		{
			return LevelDistances[curveName][level];
		}
	}
	
	public int GetCurrentAccountLevel(int xp)
	{
		return GetCurrentLevel ("e_level_account", xp);
	}

	public int GetCurrentHeroLevel(int xp)
	{
		return GetCurrentLevel ("e_level_hero", xp);
	}

	public int GetCurrentLevel(string curveName, int xp)
	{
		int level = 0;
		
		// Walks the table in enumeration order and stops at the first threshold above xp, so it
		// depends on levels having been added in rising XP order; e.g. thresholds 1:0, 2:100,
		// 3:250 with xp 150 give level 2, and xp below every threshold gives 0.
		foreach( KeyValuePair<int, int> pair in LevelDistances[curveName])
		{
			if(xp >= pair.Value)
			{
				level = pair.Key;
			}
			else
			{
				break;
			}
		}
		
		return level;
	}

    public GrowthCurve getCurve(string curveName)
    {
        if(!LoadedCurves.ContainsKey(curveName))
        {
            throw new Exception("Couldn't find a curve identified by " + curveName);
        }

        return LoadedCurves[curveName];
    }

    public TargetValue getTarget(string statValue)
    {
        if(!LoadedTargets.ContainsKey(statValue))
        {
            throw new Exception("Couldn't find a stat value target identified by " + statValue);
        }

        return LoadedTargets[statValue];
    }

	public int getHitRateForLevel(int level)
	{
		if(!LoadedHitRates.ContainsKey("HitRating"))
		{
			throw new Exception("Couldn't find a stat value HitRating");
		}
		
		// The level is used directly as a key, so a level missing from the HitRating table throws.
		return LoadedHitRates["HitRating"].Values[level];
	}
}

public class GrowthCurve
{
	public string Name;
	public Dictionary<int, int> Values;
	public KeyValuePair<int, int> MaxValue;
	public KeyValuePair<int, int> MinValue;
}

public class TargetValue
{
	public string Name;
	public Dictionary<int,int> Values;
}
