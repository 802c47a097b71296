/*
 * Tracks client clock readings and projects a server clock forward from the last sync point.
 * updateTimers samples Unity's realtime-since-startup and the UTC wall clock. Assigning
 * serverAbsoluteTimeInMilliseconds stores the client milliseconds from the latest sample in
 * m_SyncTime, and each later updateTimers adds the client time elapsed since then to the stored
 * server time. The server-time getters throw until a value is set, and the projected one also
 * until updateTimers runs afterwards. Static helpers measure seconds since install or last login,
 * and other helpers parse date strings or format durations.
 */
using UnityEngine;
using System;

public class GameTime {
	
	private double m_timeSinceAppStartInSeconds;
	private double m_timeSinceAppStartInMilliseconds;
	private double m_clientTimeInSeconds;
	private double m_clientTimeInMilliseconds;
    /// <summary>
    /// Client milliseconds captured when the server time was last assigned; the projection measures
    /// elapsed time from here.
    /// </summary>
    private double m_SyncTime;
	/// <summary>
	/// -1 marks "not set"; both server getters throw while their value is negative.
	/// </summary>
	private double m_serverAbsoluteTimeInMilliseconds = -1;
	private double m_projectedServerTimeInMilliseconds = -1;

	public GameTime(){

	}

	public double serverAbsoluteTimeInMilliseconds {
		get {
			if (m_serverAbsoluteTimeInMilliseconds < 0) {
				throw new System.Exception("Server time not set yet, trying to access timers too early!");
			}
			return m_serverAbsoluteTimeInMilliseconds;
		}
		set {
            // The sync point uses the client time from the most recent updateTimers call, so
            // sampling just before assigning keeps the elapsed term accurate.
            m_SyncTime = m_clientTimeInMilliseconds;
		    m_serverAbsoluteTimeInMilliseconds = value;
        }
	}

    public double projectedServerTimeInMilliseconds
    {
        get
        {
            if (m_projectedServerTimeInMilliseconds < 0)
            {
                throw new System.Exception("Server time not set yet, trying to access timers too early!");
            }
            return m_projectedServerTimeInMilliseconds;
        }
    }

	public double gameTime {
        get
        {
            return projectedServerTimeInMilliseconds;
        }
    }

	public double timeSinceAppStartInSeconds{
		get {
			return m_timeSinceAppStartInSeconds;
		}
	}
	
	public double timeSinceAppStartInMilliseconds{
		get{
			return m_timeSinceAppStartInMilliseconds;
		}
	}

	public double clientAbsoluteTimeInSeconds{
		get {
			return m_clientTimeInSeconds;
		}
	}

	public double clientAbsoluteTimeInMilliseconds{
		get{
			return m_clientTimeInMilliseconds;
		}
	}

	public void updateTimers(){			
		m_timeSinceAppStartInSeconds = UnityEngine.Time.realtimeSinceStartup ;
		m_timeSinceAppStartInMilliseconds = m_timeSinceAppStartInSeconds * 1000;

		// Whole milliseconds since 0001-01-01 UTC, not the Unix epoch; the long division drops
		// sub-millisecond ticks before the value becomes a double.
		m_clientTimeInMilliseconds = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerMillisecond ;
		m_clientTimeInSeconds = Math.Floor(m_clientTimeInMilliseconds / 1000);

		// Only a positive server time is projected; a stored 0 leaves the projection at -1.
		if (m_serverAbsoluteTimeInMilliseconds > 0) {
			// Example: server time 5000 set at client 1000; at client 1600 this gives 5000 + 600 =
			// 5600.
			m_projectedServerTimeInMilliseconds = (m_serverAbsoluteTimeInMilliseconds + (double)(m_clientTimeInMilliseconds - m_SyncTime));
		}
	}

	/**********************************************
	 * Conversion Methods
	 * ********************************************/
	public double minutesToMilliseconds(double minutes){
		double ms = (double)(minutes * 60 * 1000);
		return ms;
	}

	public static int SecondsSincePlayerInstall(){
        // InstallDate is read as seconds since the Unix epoch, matching nowInSeconds.
        double playerStartedupDateinSeconds = GameState.Player.InstallDate;
        double nowInSeconds = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        int secondsSincePlayerInstall = (int)Mathf.Floor((float)(nowInSeconds - playerStartedupDateinSeconds));
		return secondsSincePlayerInstall;
	}

    public static int SecondsSincePlayerLastLogin()
    {        
        // LastLoginDate is divided by 1000 here, so it is read as Unix-epoch milliseconds, unlike
        // InstallDate.
        double playerLastLoginDateInSeconds = (double)GameState.Player.LastLoginDate/1000;
        double nowInSeconds = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        int secondsSincePlayerInstall = (int)Mathf.Floor((float)(nowInSeconds - playerLastLoginDateInSeconds));
        return secondsSincePlayerInstall;
    }

    public static System.DateTime DateStringToDateTime(string dateString)
    {
        //e.g. the date format used is "HH:mm:ss MM/dd/yyyy"
        DateTime converted = new DateTime();

        // Accepts only "time date" with one space, three slash parts and three colon parts; any
        // other input returns the default DateTime (year 1). Non-numeric parts make
        // Convert.ToInt32 throw.
        if (!string.IsNullOrEmpty(dateString)
        && dateString.Split(' ') != null
        && dateString.Split(' ').Length == 2
        && dateString.Split(' ')[1].Split('/') != null
        && dateString.Split(' ')[1].Split('/').Length == 3
        && dateString.Split(' ')[0].Split(':') != null
        && dateString.Split(' ')[0].Split(':').Length == 3)
        {
            string date = dateString.Split(' ')[1];
            string time = dateString.Split(' ')[0];

            int year = Convert.ToInt32(date.Split('/')[2]);
            int month = Convert.ToInt32(date.Split('/')[0]);
            int day = Convert.ToInt32(date.Split('/')[1]);

            int hour = Convert.ToInt32(time.Split(':')[0]);
            int minute = Convert.ToInt32(time.Split(':')[1]);
            int second = Convert.ToInt32(time.Split(':')[2]);

            // Out-of-range values such as month 13 make this constructor throw.
            converted = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
        }


        return converted;
    }

    public string SecondsToDhmsFormat(double duration) {
            
        // Example: 90061 seconds gives 1 day with 3661 left, then 1 hour with 61 left, then 1
        // minute and 1 second.
        int days = (int)Mathf.Floor((float)duration / (60 * 60 * 24));
        double hoursLeft = (int)Mathf.Floor((float)duration % (60 * 60 * 24));

        int hours = (int)Mathf.Floor((float)hoursLeft / (60 * 60));
        double minutesLeft = (int)Mathf.Floor((float)hoursLeft % (60 * 60));

        int minutes = (int)Mathf.Floor((float)minutesLeft / 60);
        int seconds = (int)Mathf.Floor((float)minutesLeft % 60);

        // At most two units are shown, taken from the largest whose threshold the total duration
        // reaches; 90061 yields "1d 1h ", 3605 yields "1h 0m ", and under one second yields an
        // empty string.
        int displayCount = 0;
        string returnString = string.Empty;
        if ((int)Mathf.Floor((float)duration / (60 * 60 * 24)) > 0 && displayCount < 2) {
            returnString += days.ToString () + "d ";
            displayCount++;
        }

        if ((int)Mathf.Floor((float)duration / (60 * 60)) > 0 && displayCount < 2) {
            returnString += hours.ToString () + "h ";
            displayCount++;
        }
        if ((int)Mathf.Floor((float)duration / 60) > 0 && displayCount < 2) {
            returnString += minutes.ToString () + "m ";
            displayCount++;
        }
        if ((int)Mathf.Floor((float)duration) > 0 && displayCount < 2) {
            returnString += seconds.ToString () + "s";
            displayCount++;
        }

        return returnString;
    }
}
