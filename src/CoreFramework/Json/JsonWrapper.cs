/*
 * Converts between JSON text and plain object graphs. Parsing turns objects into
 * Dictionary<string, object>, arrays into List<object> and numbers into long or double, and
 * writing also accepts enums, dates, Vector2 and ISerializable. The As* methods coerce loosely
 * typed parsed values into the types callers want, and the generic list readers send each element
 * through ConvertTo, which picks one of those conversions by target type. Enum names, round-trip
 * dates and the x/y objects that WriteValue produces are read back by ConvertTo, AsDateTime and
 * AsVector2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

namespace CoreFramework.Json
{
	/// <summary>
	/// Reads and writes JSON as plain values: Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool and null
	/// </summary>
	public static class JsonWrapper
	{
		private const string k_keyX = "x";
		private const string k_keyY = "y";

		private static readonly JsonWriterOptions s_writerOptions = new JsonWriterOptions()
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};

		#region Parse and write

		public static string Serialize(object data)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// The writer has to be disposed, which flushes it, before the stream is read; that
				// is why ToArray runs only after the inner using block ends.
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, s_writerOptions))
				{
					WriteValue(writer, data);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static object Deserialize(this string json)
		{
			// Empty input, malformed JSON and the literal null all return null, so a caller cannot
			// tell them apart.
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ReadValue(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static object ParseJsonFromTextAsset(TextAsset textAsset)
		{
			return Deserialize(textAsset.text);
		}

		public static Dictionary<string, object> ParseJsonFile(string path, FileSystem.Location location)
		{
			// A missing file gives null text, which Deserialize and AsDictionary pass on as a null
			// result; a file whose root is not an object also gives null.
			return AsDictionary(Deserialize(FileSystem.ReadTextFile(path, location)));
		}

		public static object[] CreateJsonArray(int size)
		{
			return new object[size];
		}

		#endregion

		#region Conversions

		/// <summary>
		/// The data as a JSON object (parsed when it is JSON text); with copy set, a new dictionary holding the same entries
		/// </summary>
		public static Dictionary<string, object> AsDictionary(this object data, bool copy = false)
		{
			Dictionary<string, object> dictionary = null;
			// The checks run from most to least specific. An existing Dictionary<string, object>,
			// including JsonDictionary, is returned as is unless copy is set. Other dictionaries
			// get their keys turned into invariant strings, and a string is parsed first. Any
			// other value, or text whose root is not an object, gives null.
			if (data is Dictionary<string, object> jsonObject)
			{
				dictionary = copy ? new Dictionary<string, object>(jsonObject) : jsonObject;
			}
			else if (data is IDictionary otherDictionary)
			{
				dictionary = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in otherDictionary)
				{
					dictionary[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = entry.Value;
				}
			}
			else if (data is IEnumerable<KeyValuePair<string, object>> pairs)
			{
				dictionary = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> pair in pairs)
				{
					dictionary[pair.Key] = pair.Value;
				}
			}
			else if (data is string json)
			{
				dictionary = AsDictionary(Deserialize(json));
			}

			return dictionary;
		}

		public static string AsString(this object data)
		{
			if (data == null || data is string)
			{
				return (string)data;
			}

			return Convert.ToString(data, CultureInfo.InvariantCulture);
		}

		public static int AsInt(this object data)
		{
			switch (data)
			{
				case null:
					return 0;
				case bool flag:
					return flag ? 1 : 0;
				case string text:
					int intValue;
					// A string that is not a whole number is read as a double and truncated toward
					// zero: "3.9" gives 3 and "-2.7" gives -2.
					if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
					{
						return intValue;
					}
					return (int)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
				case double or float or decimal:
					return (int)Convert.ToDouble(data, CultureInfo.InvariantCulture);
				default:
					// Parsed integers arrive as long; one outside the int range makes
					// Convert.ToInt32 throw OverflowException.
					return Convert.ToInt32(data, CultureInfo.InvariantCulture);
			}
		}

		public static bool AsBool(this object data)
		{
			switch (data)
			{
				case null:
					return false;
				case bool flag:
					return flag;
				case string text:
					bool boolValue;
					// bool.TryParse ignores case, so "TRUE" counts; other text goes through AsInt,
					// so "1" is true and "0.5" truncates to 0 and is false.
					if (bool.TryParse(text, out boolValue))
					{
						return boolValue;
					}
					return AsInt(text) != 0;
				default:
					return Convert.ToDouble(data, CultureInfo.InvariantCulture) != 0.0;
			}
		}

		public static float AsFloat(this object data)
		{
			if (data is string text)
			{
				return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			}

			return data == null ? 0.0f : Convert.ToSingle(data, CultureInfo.InvariantCulture);
		}

		public static DateTime AsDateTime(object data)
		{
			if (data is DateTime date)
			{
				return date;
			}

			DateTime roundTrip;
			// "o" is the round-trip format that WriteValue uses for a DateTime, so saved dates
			// parse back with their kind kept; other text falls back to the device's culture.
			if (DateTime.TryParseExact(AsString(data), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out roundTrip))
			{
				return roundTrip;
			}

			return DateTime.Parse(AsString(data), CultureInfo.CurrentCulture);
		}

		public static Vector2 AsVector2(object data)
		{
			if (data is Vector2 vector)
			{
				return vector;
			}

			// Reads the object that WriteValue writes for a Vector2; a missing x or y key gives
			// null, which AsFloat turns into 0.
			Dictionary<string, object> dictionary = AsDictionary(data);
			return new Vector2(AsFloat(GetValue(dictionary, k_keyX)), AsFloat(GetValue(dictionary, k_keyY)));
		}

		public static T AsEnum<T>(object data) where T : struct
		{
			return ConvertTo<T>(data);
		}

		public static List<T> AsList<T>(this object data)
		{
			List<T> list = new List<T>();
			// Strings and dictionaries are enumerable but are not treated as lists; null or any
			// other non-list value gives an empty list rather than null.
			if (data is IEnumerable items && !(data is string) && !(data is IDictionary))
			{
				foreach (object item in items)
				{
					list.Add(ConvertTo<T>(item));
				}
			}

			return list;
		}

		public static List<T> AsEnumList<T>(object data) where T : struct
		{
			return AsList<T>(data);
		}

		public static List<T> AsListOfSerializables<T>(this object data) where T : ISerializable, new()
		{
			List<T> list = new List<T>();
			foreach (object item in AsList<object>(data))
			{
				T serializable = new T();
				serializable.Deserialize(item);
				list.Add(serializable);
			}

			return list;
		}

		public static T[] AsArrayOfSerializables<T>(object data) where T : ISerializable, new()
		{
			return AsListOfSerializables<T>(data).ToArray();
		}

		#endregion

		#region Access

		public static object GetValue(this Dictionary<string, object> dictionary, string key)
		{
			object value;
			// A missing key and a key holding null both give null.
			dictionary.TryGetValue(key, out value);
			return value;
		}

		public static object GetValueOrAssert(Dictionary<string, object> dictionary, string key)
		{
			return dictionary[key];
		}

		public static object GetValueOrDefault(Dictionary<string, object> dictionary, string key, object defaultValue)
		{
			object value;
			// The default is used only for a missing key; a key that is present with a null value
			// gives null.
			return dictionary.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static object SerializeListOfTypes<T>(List<T> list)
		{
			List<object> jsonList = new List<object>();
			foreach (T item in list)
			{
				jsonList.Add(item);
			}

			return jsonList;
		}

		public static object SerializeListOfSerializables<T>(this List<T> list) where T : ISerializable
		{
			List<object> jsonList = new List<object>();
			foreach (T item in list)
			{
				jsonList.Add(item.Serialize());
			}

			return jsonList;
		}

		#endregion

		#region Private

		private static T ConvertTo<T>(object item)
		{
			Type type = typeof(T);
			object value;
			if (type == typeof(object))
			{
				value = item;
			}
			else if (type == typeof(string))
			{
				value = AsString(item);
			}
			else if (type == typeof(int))
			{
				value = AsInt(item);
			}
			else if (type == typeof(bool))
			{
				value = AsBool(item);
			}
			else if (type.IsEnum)
			{
				// Enum text is matched by name ignoring case, so "red" and "Red" give the same
				// value. Numbers are widened to long before Enum.ToObject, which fits the integers
				// that parsing produces.
				value = item is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, Convert.ToInt64(item, CultureInfo.InvariantCulture));
			}
			else if (type == typeof(Dictionary<string, object>))
			{
				value = AsDictionary(item);
			}
			else if (item is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				// Covers the remaining primitive targets, such as a parsed long read as float. An
				// item that fits none of the branches is cast as it is, and the final cast throws
				// InvalidCastException when its type does not match T.
				value = Convert.ChangeType(item, type, CultureInfo.InvariantCulture);
			}
			else
			{
				value = item;
			}

			return (T)value;
		}

		private static object ReadValue(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						// A repeated property name keeps its last value, since each assignment
						// overwrites the one before.
						dictionary[property.Name] = ReadValue(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ReadValue(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long longValue;
					// Numbers that fit a long stay integers, so 3 reads as long 3 while 3.5 reads
					// as double.
					if (element.TryGetInt64(out longValue))
					{
						return longValue;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void WriteValue(Utf8JsonWriter writer, object value)
		{
			// Case order matters. string comes before IEnumerable because a string enumerates its
			// chars. ISerializable comes before the collection cases so that such an object is
			// written in its own form. IDictionary comes before the key-value and plain enumerable
			// cases.
			switch (value)
			{
				case null:
					writer.WriteNullValue();
					break;
				case string text:
					writer.WriteStringValue(text);
					break;
				case bool flag:
					writer.WriteBooleanValue(flag);
					break;
				case Enum enumValue:
					// Enums are written by name, which ConvertTo reads back with Enum.Parse.
					writer.WriteStringValue(enumValue.ToString());
					break;
				case float floatValue:
					writer.WriteNumberValue(floatValue);
					break;
				case double doubleValue:
					writer.WriteNumberValue(doubleValue);
					break;
				case decimal decimalValue:
					writer.WriteNumberValue(decimalValue);
					break;
				// ulong has its own case because values above long.MaxValue would overflow the
				// Int64 widening used for the other integer types.
				case ulong ulongValue:
					writer.WriteNumberValue(ulongValue);
					break;
				case sbyte or byte or short or ushort or int or uint or long:
					writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
					break;
				case DateTime date:
					writer.WriteStringValue(date.ToString("o", CultureInfo.InvariantCulture));
					break;
				case Vector2 vector:
					writer.WriteStartObject();
					writer.WriteNumber(k_keyX, vector.x);
					writer.WriteNumber(k_keyY, vector.y);
					writer.WriteEndObject();
					break;
				case ISerializable serializable:
					WriteValue(writer, serializable.Serialize());
					break;
				case IDictionary dictionary:
					writer.WriteStartObject();
					foreach (DictionaryEntry entry in dictionary)
					{
						writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
						WriteValue(writer, entry.Value);
					}
					writer.WriteEndObject();
					break;
				case IEnumerable<KeyValuePair<string, object>> pairs:
					writer.WriteStartObject();
					foreach (KeyValuePair<string, object> pair in pairs)
					{
						writer.WritePropertyName(pair.Key);
						WriteValue(writer, pair.Value);
					}
					writer.WriteEndObject();
					break;
				case IEnumerable items:
					writer.WriteStartArray();
					foreach (object item in items)
					{
						WriteValue(writer, item);
					}
					writer.WriteEndArray();
					break;
				default:
					writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
					break;
			}
		}

		#endregion
	}
}
