/*
 * Loads growth values for each level into an array at index level minus one, so level 1 goes to
 * index 0.
 */
using System.Collections.Generic;

public class GrowthCurveComponent : BaseComponent
{
    public GrowthCurveData[] CurveData;
    public GrowthCurveComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        List<object> curveList = componentData["CurveData"] as List<object>;
        this.CurveData = new GrowthCurveData[curveList.Count];
        if (curveList != null)
        {
            foreach (object item in curveList)
            {
                Dictionary<string, object> curveHash = item as Dictionary<string, object>;
                GrowthCurveData curveData = new GrowthCurveData();
                curveData.Level = int.Parse(curveHash["Level"].ToString());
                curveData.Fast = int.Parse(curveHash["Fast"].ToString());
                curveData.Slow = int.Parse(curveHash["Slow"].ToString());
                curveData.Normal = int.Parse(curveHash["Normal"].ToString());
                curveData.Commander = int.Parse(curveHash["Commander"].ToString());
                this.CurveData[curveData.Level - 1] = curveData;
            }
        }
        base.InitializeComponent(entityName, componentData);
    }
}
