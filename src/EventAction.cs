/*
 * One event action: its key, source, type and multiplier.
 */
using System;

[Serializable]
public class EventAction
{
    public string Key = string.Empty;
    public string Source = string.Empty;
    public string Type;
    public int Multiplier;

    public EventAction()
    {
    }
}
