/*
 * Stores a Y offset for each object in a component on that GameObject, read and written through
 * static helpers.
 */
using UnityEngine;

public class GenericDataComponent : MonoBehaviour
{
    protected float YOffset;

    public GenericDataComponent()
    {
    }

    /// <summary>
    /// Returns defaultValue when the object is null or lacks the component. An existing component
    /// returns its stored value, which is 0 if it was never set.
    /// </summary>
    public static float GetYOffset(GameObject go, float defaultValue)
    {
        if (go == null)
        {
            return defaultValue;
        }
        GenericDataComponent gdc = go.GetComponent<GenericDataComponent>();
        if (gdc == null)
        {
            return defaultValue;
        }
        return gdc.YOffset;
    }

    /// <summary>
    /// Adds the component on first write, so a later GetYOffset returns the value; a null object is
    /// ignored.
    /// </summary>
    public static void SetYOffset(GameObject go, float value)
    {
        if (go == null)
        {
            return;
        }
        GenericDataComponent gdc = go.GetComponent<GenericDataComponent>();
        if (gdc == null)
        {
            gdc = go.AddComponent<GenericDataComponent>();
        }
        gdc.YOffset = value;
    }
}
