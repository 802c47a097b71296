/*
 * Holds one visual effect's settings and fills them by reflection from a configuration dictionary.
 * Each public property or field whose name matches a key takes that value when Util.isPrimitive
 * accepts it. Members without a matching key keep their current values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

[Serializable]
public class EffectConfiguration
{
    public string Effect;
    public double Scale;
    public string Tint;
    public int OffsetX;
    public int OffsetY;
    public int OffsetZ;
    public int LeftX;
    public int RightX;
    public double Duration;
    public double Delay;
    public int Height;
    public int Distance;
    public int Direction;

    public EffectConfiguration()
    {
    }

    public void InitializeFromConfiguration(Dictionary<string, object> componentData)
    {
        foreach (PropertyInfo prop in this.GetType().GetProperties())
        {
            // A property must be writable, and its value is set as it comes, with no type
            // conversion.
            if (prop.CanWrite && componentData.ContainsKey(prop.Name) && Util.isPrimitive(componentData[prop.Name]))
            {
                prop.SetValue(this, componentData[prop.Name], null);
            }
        }
        foreach (FieldInfo field in this.GetType().GetFields())
        {
            if (componentData.ContainsKey(field.Name) && Util.isPrimitive(componentData[field.Name]))
            {
                // The value is converted to the field's type (parsed numbers come as long or double).
                field.SetValue(this, Convert.ChangeType(componentData[field.Name], field.FieldType));
            }
        }
    }
}
