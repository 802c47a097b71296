/*
 * One daily bonus entry: the kind of grant, its key, its quantity and optional level parameters.
 */
using System;

[Serializable]
public class DailyBonusElement
{
    public string Type;
    public string Key;
    public double Quantity;
    public DailyBonusParams Params;

    public DailyBonusElement()
    {
    }

    public bool IsHero()
    {
        return this.Type == "GrantHero";
    }

    public bool IsPremium()
    {
        return this.Key == "e_resource_premium";
    }
}
