/*
 * Holds a fixture's size, target area, depth sorting and tap sound; setup is left to the base
 * component.
 */
using System.Collections.Generic;

public class FixtureComponent : BaseComponent
{
    public int XSize;
    public int YSize;
    public int TargetYSize;
    public int TargetYOffset;
    public bool DepthSort;
    public string TapSound;
    public FixtureComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);
    }
}
