// Stand-in for the parts of the JsonFx library that the game calls: the reader interfaces that
// src/JsonFx/Json/DataReaderProvider.cs implements, the media-type parser and a JSON writer.
using System;
using System.Text;

namespace JsonFx.Json
{
	public interface IDataReader
	{
		string ContentType { get; }
	}

	public interface IDataReaderProvider
	{
	}

	public static class DataWriterProvider
	{
		/// <summary>"application/json; charset=utf-8" gives "application/json".</summary>
		public static string ParseMediaType(string type)
		{
			if (string.IsNullOrEmpty(type))
			{
				return string.Empty;
			}
			int semi = type.IndexOf(';');
			return (semi < 0 ? type : type.Substring(0, semi)).Trim();
		}
	}

	public class JsonWriter
	{
		private readonly StringBuilder output;

		public JsonWriter(StringBuilder output)
		{
			this.output = output;
		}

		public void Write(object value)
		{
			this.output.Append(MiniJSON.Json.Serialize(value));
		}
	}
}
