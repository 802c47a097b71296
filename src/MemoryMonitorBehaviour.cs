/*
 * Shows a debug overlay with used and free memory, session time and cache size, refreshed about
 * once a second from Update. Init creates one instance from the "MemoryMonitor" prefab, but only
 * outside "prod" and off Android. It attaches that instance under a parent and stores it in the
 * static Instance. SetLoadTime writes to that instance and does nothing until Init has made one.
 * The static GetUsedMemory and GetFreeMemory compute the same figures Update shows and work
 * without an instance.
 */
using System;
using UnityEngine;
 
public class MemoryMonitorBehaviour : MonoBehaviour
{
    public UILabel TextField;
    public UILabel TimeLabelField;
    public UILabel LoadTimeField;
    public UILabel CacheSizeField;

    /// <summary>
    /// Set only by Init, and only once, because Init checks for null. Every Init after the first is
    /// a no-op.
    /// </summary>
    public static MemoryMonitorBehaviour Instance;

    protected float lastUpdate;

    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint="HWUtils_getFreeMemory")]
    private static extern int HWUtils_getFreeMemory();
    [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint="HWUtils_getUsedMemory")]
    private static extern int HWUtils_getUsedMemory();

    private void Update () {
        // Compares game time, not real time, so refreshes happen only when more than one second
        // has passed since the last one.
        if (Time.time - lastUpdate > 1.0f)
        {
            lastUpdate = Time.time;

            var freeMem = SystemInfo.systemMemorySize - GetUsedMemory();
            // Adds the managed heap bytes to the profiler's used-heap bytes and integer-divides by
            // 1048576 to get whole megabytes. For example, 157,286,400 bytes gives 150.
            var usedMem = (int)(GC.GetTotalMemory(false) + Profiler.usedHeapSize)/1048576;

            // Floors to one decimal place, e.g. 123.47 becomes 123.4.
            var freeRounded = Mathf.Floor(10.0f * freeMem) / 10.0f;
            var usedRounded = Mathf.Floor(10.0f * usedMem) / 10.0f;
            var text = "Mem: ";

            text += usedRounded + "mb/";
            text += freeRounded + "mb";

            TextField.text = text;

            // Uses realtimeSinceStartup, so the session clock is unaffected by time scaling. The
            // result is truncated to whole seconds.
            int currSecs = (int)(Time.realtimeSinceStartup - GameState.SessionStartTime);
            // The time and cache labels are optional on the prefab, unlike TextField.
            if (TimeLabelField != null)
            {
                TimeLabelField.text = Util.FormatTime(currSecs, true);
            }

            if (CacheSizeField != null)
            {
                if (GameConstants.ENABLE_FAST_CACHE)
                {
                // Divides by 1,000,000, not by 1048576 as the memory figures do, and truncates to
                // whole megabytes.
                CacheSizeField.text = "Cache: " + (int)(GameConstants.FAST_CACHE_SIZE / 1000000) + "mb";
                }
                else
                {
                    CacheSizeField.text = string.Empty;
                }
            }
        }
    }

    public void OnMonitorClick()
    {
        LoadTimesPopup lp = ServiceLocator.UIManager.OpenPopupImmediate<LoadTimesPopup>("LoadTimesPopup");
        lp.Setup();
    }

    public static float GetFreeMemory()
    {
        return SystemInfo.systemMemorySize - GetUsedMemory();
    }

    public static float GetUsedMemory()
    {
        return (int)(GC.GetTotalMemory(false) + Profiler.usedHeapSize)/1048576;
    }

    public static void Init(GameObject parent)
    {
        if (GameEnvironment.ENVIRONMENT != "prod" && Application.platform != RuntimePlatform.Android && Instance == null)
        {
            GameObject memMonObj = ServiceLocator.ResourceCache.FetchPrefabFromDisk("MemoryMonitor");
            Instance = memMonObj.GetComponent<MemoryMonitorBehaviour>();
            // Cleared so the label stays blank until SetLoadTime supplies a value.
            Instance.LoadTimeField.text = string.Empty;

            parent.AddChild(memMonObj);
            memMonObj.transform.localPosition = Vector3.zero;
            memMonObj.transform.localScale = Vector3.one;
        }
    }

    public static void SetLoadTime(double ms)
    {
        if (Instance != null)
        {
            // Truncates the milliseconds, e.g. 1234.9 shows as "1234 ms".
            Instance.LoadTimeField.text = "Scene Load: " + (int)ms + " ms";
        }
    }
}
