// Stand-in for Unity's asset deserialisation (engine not available here): a ScriptableObject asset as JSON {"type": ..., "fields": {...}}.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class AssetReader
	{
		private const BindingFlags k_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The asset in the file, or null when the file is not such an asset.
		internal static ScriptableObject TryRead(byte[] content, string name)
		{
			JsonDocument document;
			try
			{
				document = JsonDocument.Parse(content, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			}
			catch (JsonException)
			{
				return null;
			}
			using (document)
			{
				JsonElement root = document.RootElement;
				if (root.ValueKind != JsonValueKind.Object
					|| !root.TryGetProperty("type", out JsonElement typeName) || typeName.ValueKind != JsonValueKind.String
					|| !root.TryGetProperty("fields", out JsonElement fields) || fields.ValueKind != JsonValueKind.Object)
				{
					return null;
				}
				Type type = Engine.FindType(typeName.GetString());
				if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
				{
					Debug.LogError("The asset '" + name + "' names the unknown ScriptableObject type '" + typeName.GetString() + "'");
					return null;
				}
				ScriptableObject asset = ScriptableObject.CreateInstance(type);
				asset.m_name = name;
				SetFields(asset, fields);
				return asset;
			}
		}

		private static void SetFields(object target, JsonElement fields)
		{
			foreach (JsonProperty property in fields.EnumerateObject())
			{
				// Any instance field of the type or its base types is filled, including private
				// fields without [SerializeField], unlike Unity, which only deserialises public or
				// [SerializeField] fields.
				FieldInfo field = FindField(target.GetType(), property.Name);
				if (field != null)
				{
					field.SetValue(target, Convert(property.Value, field.FieldType, field.GetValue(target)));
				}
			}
		}

		private static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, k_flags);
				if (field != null && !field.IsStatic)
				{
					return field;
				}
			}
			return null;
		}

		private static object Convert(JsonElement value, Type type, object existing)
		{
			if (value.ValueKind == JsonValueKind.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(string))
			{
				return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
			}
			if (type == typeof(bool))
			{
				return value.GetBoolean();
			}
			if (type.IsEnum)
			{
				return value.ValueKind == JsonValueKind.String
					? Enum.Parse(type, value.GetString(), true)
					: Enum.ToObject(type, value.GetInt64());
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				return System.Convert.ChangeType(value.GetRawText().Trim('"'), type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, value.GetArrayLength());
				int index = 0;
				foreach (JsonElement item in value.EnumerateArray())
				{
					array.SetValue(Convert(item, element, null), index++);
				}
				return array;
			}
			if (FieldTable.IsList(type))
			{
				Type element = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in value.EnumerateArray())
				{
					list.Add(Convert(item, element, null));
				}
				return list;
			}
			if (value.ValueKind == JsonValueKind.Object)
			{
				object instance = existing ?? New(type);
				SetFields(instance, value);
				return instance;
			}
			return existing;
		}

		private static object New(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
