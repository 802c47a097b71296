/*
 * One guild level's aether distance and its reward grants.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GuildLevelCurveData
{
    public int Level;
    public int AetherDistance;
    public List<Grant> LevelRewards;

    public GuildLevelCurveData()
    {
    }
}
