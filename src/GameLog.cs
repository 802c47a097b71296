using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An amazing document on how to use log levels in games:
/// http://www.gamasutra.com/view/feature/129815/the_software_architectural_deathgripping.php?print=1
/// </summary>
public class GameLog
{ 
    private static StringBuilder m_Queue = new StringBuilder();

    // Severity delimiter is the separator between severity an the rest of the message
    public const string SEVERITY_DELIM = "#!#";
    // Message delimiter is the separator between messages
    public const string MESSAGE_DELIM = "|||";

    // Define the labels as they appear in the log
    public const string DEBUG_LABEL = "DEBUG";
    public const string INFO_LABEL = "INFO";
    public const string WARN_LABEL = "WARN";
    public const string ERROR_LABEL = "ERROR";
    public const string FATAL_LABEL = "FATAL";
    public const string EVERYTHING_LABEL = "ALL";
    public const string NOTHING_LABEL = "NOTHING";
    public const string UNKNOWN_LABEL = "UNKNOWN";

    // Log levels below were developed for a specific game and should
    // be updated to reflect the needs of this game.
    public const int LOG_LEVEL_NOTHING       = 100;
    public const int LOG_LEVEL_EVERYTHING    = 0;
    public const int LOG_LEVEL_DEBUG         = 1;
    public const int LOG_LEVEL_INFO          = 2;
    /// <summary>
    /// Sits far above FATAL so it passes any section filter; logBySeverity remaps it to WARNING or
    /// DEBUG before output.
    /// </summary>
    public const int LOG_LEVEL_DEBUG_WARNING = 97; // Feels like a warning in editor, info level 1 step higher than debug execution
    public const int LOG_LEVEL_WARNING       = 3;
    public const int LOG_LEVEL_ERROR         = 4;
    public const int LOG_LEVEL_FATAL         = 5;
    
    public static float LOG_UPLOAD_FREQ_SECONDS = 10.0f;
    
    // Map of sections with overridden log levels
    private static Dictionary<string, int> m_logLevelsBySection = new Dictionary<string, int>();
    public static int m_logLevelDefault = LOG_LEVEL_EVERYTHING;
    /// <summary>
    /// A negative value means no override; any value of zero or more replaces both section and
    /// default levels.
    /// </summary>
    public static int m_logLevelOverride = -1;
    
    /// <summary>
    /// Null until the first batch check, so the first check uploads at once instead of waiting the
    /// interval.
    /// </summary>
    private static float? LAST_UPLOAD_TIME = null;
	
	private static string lastError = string.Empty;

    public static void Update()
    {
    }

    public static void disableLogging()
    {
        m_logLevelOverride = LOG_LEVEL_NOTHING;
    }

    public static void logEverything()
    {
        m_logLevelOverride = LOG_LEVEL_EVERYTHING;
    }

    public static void setLogLevelForSection(string section, int logLevel)
    {
        m_logLevelsBySection[section] = logLevel;
    }

    public static void disableLogForSection(string section)
    {
        m_logLevelsBySection[section] = LOG_LEVEL_NOTHING;
    }
    
    public static void SessionLog( string message )
    {
         if( GameConstants.ENABLE_SESSION_LOG )
         {
            float timeSinceSessionStart = Time.realtimeSinceStartup - GameState.SessionStartTime;
            warn( "SESSION --(" + timeSinceSessionStart.ToString("f2") + "s)-- " + message );
         }
    }
    
    /// <summary>
    /// Priority order is global override, then per-section level, then default; a message passes
    /// when severity is at or above the chosen level.
    /// </summary>
    public static bool shouldLogForSection(int severity, string section)
    {
        // If an overridden value is defined, that trumps all
        if (m_logLevelOverride >= 0)
        {
            if (severity >= m_logLevelOverride)
            {
                return true;
            }
            return false;
        }
        
        // Otherwise if there is a log level set for this segment, use that if the message severity is high enough
        if (section != null && m_logLevelsBySection.ContainsKey(section))
        {
            if (severity >= m_logLevelsBySection[section])
            {
                return true;
            }
            return false;
        }
        
        // Otherwise, just use the default log level
        if (severity >= m_logLevelDefault)
        {
            return true;
        }
        return false;
    }

    public static string getStringForSeverity(int severity)
    {
        // Changes the enum number to a string for logs to.
        switch (severity)
        {
            case LOG_LEVEL_DEBUG:
                {
                    return DEBUG_LABEL;
                }
            case LOG_LEVEL_INFO:
                {
                    return INFO_LABEL;
                }
            case LOG_LEVEL_DEBUG_WARNING:
                {
                    return DEBUG_LABEL;
                }
            case LOG_LEVEL_WARNING:
                {
                    return WARN_LABEL;
                }
            case LOG_LEVEL_ERROR:
                {
                    return ERROR_LABEL;
                }
            case LOG_LEVEL_FATAL:
                {
                    return FATAL_LABEL;
                }
            case LOG_LEVEL_EVERYTHING:
                {
                    return EVERYTHING_LABEL;
                }
            case LOG_LEVEL_NOTHING:
                {
                    return NOTHING_LABEL;
                }
            default:
                {
                    return UNKNOWN_LABEL;
                }
        }
    }

    /// <summary>
    /// Console output is filtered by section, but the upload queue below is filled whether or not
    /// the filter passed.
    /// </summary>
    public static void logBySeverity(string msg, int severity, string section)
    {
        if (GameConstants.LOG_ENABLED)
        {
            if (shouldLogForSection(severity, section))
            {
                //No calling error or fatal here, because that sends to the client.
                //Also we need the severity from the log to determine if it's sent to the server
                string formattedMsg = string.Empty;
                if (section != null)
                {
                    formattedMsg = "[" + getStringForSeverity(severity) + "] " + section + ": " + msg;
                }
                else
                {
                    formattedMsg = "[" + getStringForSeverity(severity) + "] : " + msg;
                }
				
				// The remap happens after the label is built, so the message still reads DEBUG
				// while being shown as a warning outside prod.
				if(severity == LOG_LEVEL_DEBUG_WARNING && GameConstants.ENVIRONMENT != "prod")
				{
					severity = LOG_LEVEL_WARNING;
				}
				else if(severity == LOG_LEVEL_DEBUG_WARNING)
				{
					// If this case is hit we are in Prod and shouldn't surface this level
					severity = LOG_LEVEL_DEBUG;
				}
				
                switch (severity)
                {
                    case LOG_LEVEL_ERROR:
                    case LOG_LEVEL_FATAL:
                        {
                            Debug.LogError(formattedMsg);
                            break;
                        }
                    case LOG_LEVEL_WARNING:
                        {
                            Debug.LogWarning(formattedMsg);
                            break;
                        }
                    default:
                        {
                            Debug.Log(formattedMsg);
                            break;
                        }
                }
                // Panic gets the raw message, without the severity prefix.
                if (severity == LOG_LEVEL_FATAL && ServiceLocator.MainGame != null)
                {
                    if ( GameConstants.isEditor &&  GameConstants.OOS_IN_EDITOR_ON_FATAL )
                    {
                        ServiceLocator.MainGame.Panic( msg );
                    }
                }
            }
			// For these editor users the method returns before queueing, so their messages are
			// never uploaded.
			if(GameConstants.isEditor)
			{
				if(System.Environment.UserName.ToLower() =="devuser1" || System.Environment.UserName.ToLower()=="devuser2")
				{
					// It was too frustrating for loggers not on core team to have their logs
					// queue up. So, we check if a core team member is making the error and if they are they can upload the log
					// if they want to.
					return;
				}
			}
            // Each queued entry is severity, severity delimiter, message, optional section, then
            // the message delimiter; the message and section are joined with no separator.
            if (severity >= GameConstants.LOG_PUSH_LEVEL)
            {
                m_Queue.Append(severity);
                m_Queue.Append(SEVERITY_DELIM);
                m_Queue.Append(msg);
                if (section != null)
                {
                    m_Queue.Append(section);
                    m_Queue.Append(' ');
                }
                m_Queue.Append(' ');
                m_Queue.Append(MESSAGE_DELIM);
            }
        }
    }

    /// <summary>
    /// Meant to be polled; it uploads at most once per LOG_UPLOAD_FREQ_SECONDS and resets the timer
    /// even when the queue is empty.
    /// </summary>
    public static void checkBatch()
    {
        if (GameConstants.isEditor)
        {
            if (System.Environment.UserName.ToLower() == "devuser1" || System.Environment.UserName.ToLower() == "devuser2")
            {
                return;
            }
        }
        // Time.time is scaled game time, so a zero time scale stops uploads.
        if (LAST_UPLOAD_TIME == null || Time.time - LAST_UPLOAD_TIME.Value > LOG_UPLOAD_FREQ_SECONDS)
        {
            LAST_UPLOAD_TIME = Time.time;

            if (m_Queue.Length > 0)
            {
                HTTPRequest req = new HTTPRequest(GameConstants.BASE_SERVER_URL + "log");
                StringBuilder request_string = new StringBuilder();
                // The whole queue goes in one parameter, so its size grows with everything logged
                // since the last upload.
                req.addParam("Messages", m_Queue.ToString());
                if (!string.IsNullOrEmpty(GameState.Authentication.ScreenName))
                {
                    req.addParam("Screenname", GameState.Authentication.ScreenName);
                }
                else
                {
                    req.addParam("Screenname", "none");
                }
                if (!string.IsNullOrEmpty(GameState.Authentication.PlatformUserId))
                {
                    req.addParam("Userid", GameState.Authentication.PlatformUserId);
                }
                else
                {
                    req.addParam("Userid", "none");
                }
                req.addParam("ClientPlatform", Application.platform.ToString());
                req.addParam("DeviceId", GameConstants.deviceUniqueIdentifier);
                req.addParam("SessionId", GameState.SessionId);
                req.addParam("FirstSession", GameConstants.FIRST_SESSION.ToString());
                req.addParam("AppVersion", GameConstants.APP_VERSION);
                req.addParam("DeviceModel", SystemInfo.deviceModel);
                req.addParam("ManifestVersion", GameConstants.MANIFEST_VERSION);
                req.IsPost = true;
                req.Perform();
                // The queue is replaced once the request is started, so entries are gone even if
                // the upload fails.
                m_Queue = new StringBuilder();
            }
        }
    }

    public static void clear()
    {
        // No need to do anything here
    }

    public static void debug(string msg)
    {
        debug(msg, null);
    }

    public static void debug(string msg, string section)
    {
        logBySeverity(msg, LOG_LEVEL_DEBUG, section);
    }

    public static void battleDebug(string msg)
    {
        if (GameConstants.BATTLE_LOG_ENABLED)
        {
            debug(msg, null);
        }
    }

    public static void battleDebugVerbose(string msg)
    {
        if (GameConstants.BATTLE_LOG_VERBOSE_ENABLED)
        {
            debug(msg, null);
        }
    }

    public static void info(string msg)
    {
        info(msg, null);
    }

    public static void info(string msg, string section)
    {
        logBySeverity(msg, LOG_LEVEL_INFO, section);
    }
    /// <summary>
    /// In prod outside the editor only counter values ending in 1 are logged, e.g. 1, 11, 21; the
    /// counter still advances on every call.
    /// </summary>
    public static void warnSample(string msg)
    {
        // Using a 1 in 10 sample ratio
        if( (PlayerPreferences.WarnSampling % 10 == 1) || UnityEngine.Application.isEditor || GameEnvironment.ENVIRONMENT != "prod")
        {
            warn(msg, null);
        }
        PlayerPreferences.WarnSampling++;
    }
    public static void warn(string msg)
    {
        warn(msg, null);
    }

    public static void warn(string msg, string section)
    {
        logBySeverity(msg, LOG_LEVEL_WARNING, section);
    }

    public static void debugWarn(string msg)
    {
        debugWarn(msg, null);
    }

    public static void debugWarn(string msg, string section)
    {
        logBySeverity(msg, LOG_LEVEL_DEBUG_WARNING, section);
    }

    public static void error(string msg)
    {
        error(msg, null);
    }

    public static void error(string msg, string section)
    {
        if (ServiceLocator.SoundManager != null)
        {
            if ( GameConstants.OBNOXIOUS_EDITOR_ERRORS )
            {
                ServiceLocator.SoundManager.PlayClip( "sfx_major_error" );
            }
        }
        logBySeverity(msg, LOG_LEVEL_ERROR, section);
    }

    public static void assert(bool isValid, string assertMessage)
    {
    }

    public static void fatal(string msg)
    {
        fatal(msg, null);
    }

    public static void fatal(string msg, string section)
    {
        if( ServiceLocator.SoundManager != null )
        {
             if ( GameConstants.OBNOXIOUS_EDITOR_ERRORS )
             {
                ServiceLocator.SoundManager.PlayClip( "sfx_major_error" );
             }
        }
        logBySeverity(msg, LOG_LEVEL_FATAL, section);
    }

    public static void exception(System.Exception exc)
    {
        exception(exc, null);
    }

    public static void exception(System.Exception exc, string section)
    {
        // Exceptions are always logged as FATAL, so they reach the panic path and the upload queue
        // when those are enabled.
        fatal(exc.Message + ": " + exc.StackTrace, section);
    }
	
	/// <summary>
	/// Handler for Unity log callbacks; asserts are ignored and non-exception types are logged as
	/// info.
	/// </summary>
	public static void HandleUnityLog(string logString, string stackTrace, LogType type)
	{
		// Don't deal in asserts, from any present level.
		if (type == LogType.Assert)
		{
		}
		// Catch unity side exceptions, provide a whole lot of context, explain the player so we know what is happening, and send a stat.
		else if (type == LogType.Exception)
		{
            if ( GameConstants.OBNOXIOUS_EDITOR_ERRORS && ServiceLocator.SoundManager != null )
            {
                ServiceLocator.SoundManager.PlayClip( "sfx_major_error" );
            }
			// The error is logged every time; only the stats count is skipped when the text
			// matches the previous exception.
			error("[UNCAUGHT CLIENT EXCEPTION] " + logString + " \n at " + stackTrace );
			// Only consecutive repeats are deduplicated, so alternating exceptions are counted
			// each time.
			if(lastError == logString)
			{
				return;
			}
			else
			{
				lastError = logString;
			}
			if(ServiceLocator.Stats != null)
			{
				ServiceLocator.Stats.Count("SYSTEM.Exception", logString);
			}
		}
		// For other levels at the debug priority, just use debug.
		else
		{
			info(logString + " \n at " + stackTrace);
		}
	}
}
