// A small working replacement for MiniJSON: hands on to System.Text.Json. Objects decode to Hashtable, arrays to
// ArrayList, numbers to double; text that is not JSON decodes to null.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class MiniJSON
{
	public static object jsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return ToObject(doc.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	public static string jsonEncode(object value)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, value);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private static object ToObject(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
					table[p.Name] = ToObject(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(ToObject(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	private static void Write(Utf8JsonWriter w, object value)
	{
		if (value == null) { w.WriteNullValue(); return; }
		if (value is string) { w.WriteStringValue((string)value); return; }
		if (value is bool) { w.WriteBooleanValue((bool)value); return; }
		if (value is IDictionary)
		{
			w.WriteStartObject();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				w.WritePropertyName(entry.Key.ToString());
				Write(w, entry.Value);
			}
			w.WriteEndObject();
			return;
		}
		if (value is IEnumerable)
		{
			w.WriteStartArray();
			foreach (object item in (IEnumerable)value)
				Write(w, item);
			w.WriteEndArray();
			return;
		}
		if (value is char || value is Enum) { w.WriteStringValue(value.ToString()); return; }
		if (value is double || value is float) { w.WriteNumberValue(Convert.ToDouble(value)); return; }
		if (value is decimal) { w.WriteNumberValue((decimal)value); return; }
		if (value.GetType().IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
		w.WriteStringValue(value.ToString());
	}
}

/// <summary>MiniJSON's extension: a Hashtable written as JSON (null gives "null").</summary>
public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return MiniJSON.jsonEncode(obj);
	}
}
