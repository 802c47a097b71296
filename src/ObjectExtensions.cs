/*
 * Logs the name and current value of each public field of a Unity object through GameLog.debug.
 * GetFields with no binding flags skips non-public fields.
 */
using System;
using System.Reflection;

//------------------------------------------------------------------------------
// Name   : ObjectExtensions
// Desc   : ObjectExtensions that are versitle for many purposes
//------------------------------------------------------------------------------
public static class ObjectExtensions
{
	//===========================================================================
	public static void DescribeFields(this UnityEngine.Object obj)
	{
		FieldInfo[] fis = obj.GetType ().GetFields ();
		foreach (FieldInfo fi in fis)
		{
			GameLog.debug ("   " + fi.Name + " : " + fi.GetValue(obj));
		}       
	}
}
