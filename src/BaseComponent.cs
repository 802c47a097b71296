using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the entity components. The template loader adds the component to the template's
/// GameObject and calls InitializeComponent with the component's data; the base fills every
/// public field whose name is a key of the data and whose value converts to the field's type
/// (numbers, bools, strings, enums, lists/arrays and string-keyed dictionaries of those). Other
/// fields are left to the subclasses. A field of a plain class (e.g. an element type) is filled
/// the same way from an object of the data; a list, dictionary or object field that a subclass
/// has already set is kept.
/// </summary>
public class BaseComponent : MonoBehaviour
{
	// Animation names, as the rigs use them.
	public const string ATTACK = "Attack";
	public const string DEATH = "Death";
	public const string HIT = "Hit";
	public const string REVIVE = "Revive";
	public const string SPECIAL = "Special";
	public const string VICTORY = "Victory";

	public string EntityTemplateId;

	public string GetEntityTemplateId()
	{
		return this.EntityTemplateId;
	}

	public virtual void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.EntityTemplateId = entityName;
		if (componentData == null)
		{
			return;
		}
		BaseComponent.Fill(this, componentData, true);
	}

	/// <summary>
	/// Converts parsed data (JSON numbers, strings, lists, objects) to a field type; false when
	/// it does not fit.
	/// </summary>
	public static bool TryConvert(object raw, Type type, out object value)
	{
		value = null;
		if (raw == null)
		{
			return !type.IsValueType;
		}
		try
		{
			if (type.IsInstanceOfType(raw) && !(raw is IList) && !(raw is IDictionary))
			{
				value = raw;
				return true;
			}
			if (type.IsEnum)
			{
				value = Enum.Parse(type, raw.ToString(), true);
				return true;
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				value = Convert.ChangeType(raw, type, System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			if (type == typeof(string))
			{
				value = raw is IList || raw is IDictionary ? null : Convert.ToString(raw, System.Globalization.CultureInfo.InvariantCulture);
				return value != null;
			}
			IList rawList = raw as IList;
			if (rawList != null && (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))))
			{
				Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
				foreach (object item in rawList)
				{
					object converted;
					if (!BaseComponent.TryConvert(item, itemType, out converted))
					{
						return false;
					}
					list.Add(converted);
				}
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(itemType, list.Count);
					list.CopyTo(array, 0);
					value = array;
				}
				else
				{
					value = list;
				}
				return true;
			}
			Dictionary<string, object> rawDict = raw as Dictionary<string, object>;
			if (rawDict != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && type.GetGenericArguments()[0] == typeof(string))
			{
				Type itemType = type.GetGenericArguments()[1];
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				foreach (KeyValuePair<string, object> pair in rawDict)
				{
					object converted;
					if (!BaseComponent.TryConvert(pair.Value, itemType, out converted))
					{
						return false;
					}
					dict[pair.Key] = converted;
				}
				value = dict;
				return true;
			}
			if (rawDict != null && type.IsClass && !type.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				value = Activator.CreateInstance(type);
				BaseComponent.Fill(value, rawDict);
				return true;
			}
		}
		catch (FormatException)
		{
		}
		catch (InvalidCastException)
		{
		}
		catch (OverflowException)
		{
		}
		catch (ArgumentException)
		{
		}
		return false;
	}

	/// <summary>
	/// Sets each public field of the target that the data names and whose value converts;
	/// keepSet leaves list, dictionary and object fields that already hold a value.
	/// </summary>
	public static void Fill(object target, Dictionary<string, object> data, bool keepSet = false)
	{
		foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object raw;
			object value;
			if (field.IsInitOnly || !data.TryGetValue(field.Name, out raw) || (keepSet && field.FieldType.IsClass && field.FieldType != typeof(string) && field.GetValue(target) != null))
			{
				continue;
			}
			if (BaseComponent.TryConvert(raw, field.FieldType, out value))
			{
				field.SetValue(target, value);
			}
		}
	}

	public virtual void Describe()
	{
		GameLog.debug(this.GetType().Name + " of " + this.EntityTemplateId);
		foreach (FieldInfo field in this.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			GameLog.debug("  " + field.Name + ": " + field.GetValue(this));
		}
	}
}
