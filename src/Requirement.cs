using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One condition of the game's data. Type names the class that judges it (e.g.
/// "CounterRequirement"); Check, Delta, Process and the texts go to that class's static method
/// of the same name, passing the extra data to the methods that take it.
/// </summary>
[Serializable]
public class Requirement
{
	public const string CHECK_TYPE_EQ = "==";
	public const string CHECK_TYPE_GTE = ">=";
	public const string CHECK_TYPE_LTE = "<=";

	public string Type;
	public string CheckType;
	public string CounterName;
	public string StringValue;
	public string LocKey;
	public int Value;
	public int Increment;
	public string[] ExtraArguments;

	/// <summary>
	/// A requirement from its data, as an instance of the class its Type names where that is a
	/// requirement class: every key that names a field sets it.
	/// </summary>
	public static Requirement Create(Dictionary<string, object> data)
	{
		System.Type type = data == null ? null : System.Type.GetType(data.SafeGetString("Type") ?? string.Empty);
		Requirement req = type != null && typeof(Requirement).IsAssignableFrom(type) ? (Requirement)Activator.CreateInstance(type) : new Requirement();
		if (data != null)
		{
			BaseComponent.Fill(req, data);
		}
		return req;
	}

	/// <summary>
	/// False for a type that is unknown or cannot check.
	/// </summary>
	public bool Check(object extraData = null)
	{
		object result = this.Dispatch("Check", extraData);
		return result is bool && (bool)result;
	}

	/// <summary>
	/// What is still missing to meet the requirement (0 when the type has no measure).
	/// </summary>
	public double Delta(object extraData = null)
	{
		object result = this.Dispatch("Delta", extraData);
		return result == null ? 0 : Convert.ToDouble(result);
	}

	public void Process(object extraData = null)
	{
		this.Dispatch("Process", extraData);
	}

	public string GetLocalizedString()
	{
		if (!string.IsNullOrEmpty(this.LocKey))
		{
			return JB.LocWithParams(this.LocKey, this.GetLocSubs());
		}
		return (this.Dispatch("GetLocalizedString", null) as string) ?? JB.Loc("requirement_undefined");
	}

	public Dictionary<string, string> GetLocSubs()
	{
		return (this.Dispatch("GetLocSubs", null) as Dictionary<string, string>) ?? new Dictionary<string, string>();
	}

	private object Dispatch(string method, object extraData)
	{
		System.Type type = string.IsNullOrEmpty(this.Type) ? null : System.Type.GetType(this.Type);
		if (type == null || !typeof(Requirement).IsAssignableFrom(type))
		{
			GameLog.error("Unknown requirement type " + this.Type);
			return null;
		}
		foreach (MethodInfo info in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
		{
			if (info.Name != method)
			{
				continue;
			}
			ParameterInfo[] parameters = info.GetParameters();
			if (parameters.Length == 1)
			{
				return info.Invoke(null, new object[] { this });
			}
			if (parameters.Length == 2)
			{
				return info.Invoke(null, new object[] { this, extraData as Dictionary<string, object> });
			}
		}
		return null;
	}

	public static bool RunComparison(string checkType, double counterValue, double value)
	{
		switch (checkType)
		{
		case ">": return counterValue > value;
		case "<": return counterValue < value;
		case CHECK_TYPE_EQ: return counterValue == value;
		case CHECK_TYPE_GTE: return counterValue >= value;
		case CHECK_TYPE_LTE: return counterValue <= value;
		case "!=": return counterValue != value;
		}
		return false;
	}

	/// <summary>
	/// "==" and "!=" compare the texts; any other check type fails.
	/// </summary>
	public static bool RunStringComparison(string checkType, string value, string stringValue)
	{
		switch (checkType)
		{
		case CHECK_TYPE_EQ: return value == stringValue;
		case "!=": return value != stringValue;
		}
		return false;
	}

	/// <summary>
	/// True when the hero is the one named: by entity id or template id, after Util.ParseTarget.
	/// </summary>
	public static bool RunHeroCheck(EntityPersistentData hero, string stringValue)
	{
		if (hero == null || string.IsNullOrEmpty(stringValue))
		{
			return false;
		}
		string target = Util.ParseTarget(stringValue);
		return hero.EntityId == target || hero.EntityTemplateId == target;
	}
}
