// Stand-in for the MiniJSON script: JSON text to and from Dictionary<string, object>,
// List<object>, string, long, double, bool and null, as MiniJSON hands them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return Convert(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					dict[p.Name] = Convert(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(Convert(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				// An exponent such as 1e3 gives the double 1000 here, while MiniJSON reads any
				// number without a point as a long and gives 0 when that fails.
				if (e.TryGetInt64(out l))
				{
					return l;
				}
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		private static void Write(StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string || value is char || value is Enum)
			{
				sb.Append(JsonSerializer.Serialize(value.ToString()));
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				sb.Append('{');
				bool first = true;
				foreach (object key in dict.Keys)
				{
					if (!first)
					{
						sb.Append(',');
					}
					first = false;
					Write(sb, key.ToString());
					sb.Append(':');
					Write(sb, dict[key]);
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						sb.Append(',');
					}
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
			}
			else if (value is float || value is double || value is decimal)
			{
				// A float is widened to double first, so 0.1f prints as 0.10000000149011612, while
				// MiniJSON formats it as a float.
				sb.Append(System.Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is IConvertible)
			{
				sb.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				Write(sb, value.ToString());
			}
		}
	}
}

/// <summary>The same parser under the global name some scripts use.</summary>
public static class Json
{
	public static object Deserialize(string json)
	{
		return MiniJSON.Json.Deserialize(json);
	}

	public static string Serialize(object obj)
	{
		return MiniJSON.Json.Serialize(obj);
	}
}
