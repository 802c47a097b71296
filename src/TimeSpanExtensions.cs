using System;
//------------------------------------------------------------------------------
// Name   : TimeSpanExtensions
//------------------------------------------------------------------------------
public static class TimeSpanExtensions
{
	/// <summary>
	/// Shows only the two largest non-zero units, e.g. 1 day 3 h 20 m gives "1d 3h". Negative spans
	/// fall through to the seconds branch.
	/// </summary>
	public static string ToHumanTime(this TimeSpan go,bool useMilliseconds = false)
	{
		string time = string.Empty;
		
		if(go.Days > 0)
		{
			time = go.Days + "d " + go.Hours + "h";
		}	
		else if(go.Hours > 0 )
		{
			time = go.Hours + "h " + go.Minutes + "m";
		}
		else if( go.Minutes > 0)
		{
			time = go.Minutes + "m " + go.Seconds + "s";
		}
		else if( useMilliseconds)
		{
			// Three-digit milliseconds lose the last digit, e.g. 2.345 s gives "2.34s"; values
			// below 100 are zero-padded to three digits first, so 2.007 s gives "2.00s".
			string milisecondsString = go.Milliseconds.ToString("000");
			if( milisecondsString.Length > 2 )
				milisecondsString = milisecondsString.Remove( milisecondsString.Length - 1 );
			time = go.Seconds + "." + milisecondsString + "s";
		}
		else
		{
			time = go.Seconds + "s";
		}

		return time;
	}
}
