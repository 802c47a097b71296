/*
 * Growth values for one level under each named curve.
 */
using System;

[Serializable]
public class GrowthCurveData
{
    public int Level;
    public int Fast;
    public int Slow;
    public int Normal;
    public int Commander;

    public GrowthCurveData()
    {
    }
}
