/*
 * Provides a lazily created, hidden singleton that lets callers briefly shorten Unity's fixed
 * timestep. CatchUp sets Time.fixedDeltaTime to 0.01. The shim's next FixedUpdate puts it back to
 * 0.02, so the shorter interval lasts only until then.
 */
using UnityEngine;

public class TimeShim : MonoBehaviour
{
    public const float TIME_SHIM_CATCH_UP_SPEED = 0.01f;
    public const float TIME_SHIM_NORMAL_SPEED = 0.02f;

    protected static TimeShim m_Instance;

    public static TimeShim Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Created on first access and hidden from the hierarchy, so the shim needs no
                // scene setup.
                GameObject shimGO = new GameObject(); shimGO.name = "TimeShim";
                shimGO.hideFlags = HideFlags.HideInHierarchy;
                m_Instance = shimGO.AddComponent<TimeShim>();
            }
            return m_Instance;
        }
    }

    protected void CatchUpImpl()
    {
        Time.fixedDeltaTime = TIME_SHIM_CATCH_UP_SPEED;
    }

    void FixedUpdate()
    {
        if (Time.fixedDeltaTime != TIME_SHIM_NORMAL_SPEED)
        {
            Time.fixedDeltaTime = TIME_SHIM_NORMAL_SPEED;
        }
    }    

    public static void CatchUp()
    {
        TimeShim.Instance.CatchUpImpl();
    }
}
