/*
 * Records named timings in milliseconds of real time since startup, held in static dictionaries
 * that the whole program shares. StartTime stamps a key. DeltaTime measures from a start key and
 * stores the result under a delta key, either overwriting the old value or keeping the largest
 * value seen.
 */
using System.Collections.Generic;

public class TimeTracker
{
    public static Dictionary<string, double> StartTimes = new Dictionary<string, double>(); 
    public static Dictionary<string, double> DeltaTimes = new Dictionary<string, double>();

    public static void Reset() {
        StartTimes.Clear();
        DeltaTimes.Clear();
    }

    public static void StartTime(string key) {
        StartTimes[key] = CurrentTime;
    }

    public static void DeltaTime(string key, bool overwrite = true) {
        DeltaTime(key, key, overwrite);
    }

    public static void DeltaTime(string startTimeKey, string deltaTimeKey, bool overwrite = true) {
        // A start key that was never stamped gives a delta of 0.
        double deltaTime = 0;
        if (StartTimes.ContainsKey(startTimeKey)) {
            deltaTime = CurrentTime - StartTimes[startTimeKey];
        }
        // With overwrite false, a stored 40 stays when the new delta is 25, but a new 60 replaces
        // it.
        if (overwrite || !DeltaTimes.ContainsKey(deltaTimeKey) || DeltaTimes[deltaTimeKey] < deltaTime) {
            DeltaTimes[deltaTimeKey] = deltaTime;
        }
    }

    public static float CurrentTime {
        get { return UnityEngine.Time.realtimeSinceStartup * 1000f; }
    }
}
