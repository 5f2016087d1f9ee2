// Stand-in for MiniJSON: JSON text to and from Dictionary<string, object> / List<object> / long / double / string / bool / null,
// handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Null when the text is not JSON.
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
					return Read(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						dict[p.Name] = Read(p.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						list.Add(Read(item));
					}
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					string raw = e.GetRawText();
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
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
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(w, obj);
				}
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			switch (v)
			{
				case null:
					w.WriteNullValue();
					break;
				case string s:
					w.WriteStringValue(s);
					break;
				case bool b:
					w.WriteBooleanValue(b);
					break;
				case char c:
					w.WriteStringValue(c.ToString());
					break;
				case IDictionary d:
					w.WriteStartObject();
					foreach (DictionaryEntry kv in d)
					{
						w.WritePropertyName(kv.Key.ToString());
						Write(w, kv.Value);
					}
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (object item in list)
					{
						Write(w, item);
					}
					w.WriteEndArray();
					break;
				case float f:
					w.WriteNumberValue(f);
					break;
				case double dbl:
					w.WriteNumberValue(dbl);
					break;
				case decimal m:
					w.WriteNumberValue(m);
					break;
				case ulong ul:
					w.WriteNumberValue(ul);
					break;
				case sbyte _:
				case byte _:
				case short _:
				case ushort _:
				case int _:
				case uint _:
				case long _:
					w.WriteNumberValue(System.Convert.ToInt64(v));
					break;
				default:
					w.WriteStringValue(v.ToString());
					break;
			}
		}
	}
}
