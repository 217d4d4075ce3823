// Stand-in for Unity's serialization layout (engine not available here): which fields of a type Unity would serialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class FieldTable
	{
		internal enum CopyKind
		{
			Plain,
			ObjectReference,
			List,
			Array,
			SerializableClass
		}

		internal struct CopyField
		{
			internal FieldInfo m_field;
			internal CopyKind m_kind;
		}

		private const BindingFlags k_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, FieldTable> s_tables = new Dictionary<Type, FieldTable>();

		// The serialized fields (for stand-in types: every field that holds data), most-derived type first.
		internal readonly List<FieldInfo> m_serialized = new List<FieldInfo>();
		internal readonly CopyField[] m_copy;
		private readonly Type m_type;
		private Action<object, object, Dictionary<Object, Object>, int> m_copier;

		private FieldTable(Type type)
		{
			m_type = type;
			List<CopyField> copy = new List<CopyField>();
			// Fields are gathered from the most-derived class toward its bases. Unity puts
			// base-class fields first.
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool standIn = t.Assembly == typeof(FieldTable).Assembly;
				foreach (FieldInfo field in t.GetFields(k_flags))
				{
					if (field.IsStatic || field.IsLiteral || field.IsInitOnly || IsNonSerialized(field))
					{
						continue;
					}
					bool include = standIn ? IsStandInData(field.FieldType) : IsSerializedField(field);
					if (!include)
					{
						continue;
					}
					m_serialized.Add(field);
					copy.Add(new CopyField { m_field = field, m_kind = KindOf(field.FieldType) });
				}
			}
			m_copy = copy.ToArray();
		}

		internal static FieldTable Of(Type type)
		{
			if (!s_tables.TryGetValue(type, out FieldTable table))
			{
				table = new FieldTable(type);
				s_tables[type] = table;
			}
			return table;
		}

		private static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
		}

		private static bool IsSerializedField(FieldInfo field)
		{
			return (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializableType(field.FieldType);
		}

		// Values the stand-in's own components keep; other objects (events and the like) stay the new instance's own.
		private static bool IsStandInData(Type type)
		{
			if (typeof(Delegate).IsAssignableFrom(type))
			{
				return false;
			}
			return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray || IsList(type);
		}

		internal static bool IsSerializableType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
			}
			if (IsList(type))
			{
				return IsSerializableElement(type.GetGenericArguments()[0]);
			}
			return IsSerializableElement(type);
		}

		private static bool IsSerializableElement(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			// Interface and abstract field types are never serialized here, even when marked
			// [SerializeReference]; Unity keeps such fields when they carry that attribute.
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.IsGenericType || type.IsArray)
			{
				return false;
			}
			if (type.IsValueType && type.Assembly == typeof(FieldTable).Assembly)
			{
				return true;
			}
			return IsSerializableAttributed(type) && type.Assembly != typeof(object).Assembly;
		}

#pragma warning disable SYSLIB0050 // [NonSerialized] and [Serializable] are what Unity's serializer reads.
		private static bool IsNonSerialized(FieldInfo field)
		{
			return field.IsNotSerialized;
		}

		private static bool IsSerializableAttributed(Type type)
		{
			return type.IsSerializable;
		}
#pragma warning restore SYSLIB0050

		internal static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		private static CopyKind KindOf(Type type)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				return CopyKind.ObjectReference;
			}
			if (type.IsArray)
			{
				return CopyKind.Array;
			}
			if (IsList(type))
			{
				return CopyKind.List;
			}
			if (!type.IsValueType && type != typeof(string))
			{
				return CopyKind.SerializableClass;
			}
			return CopyKind.Plain;
		}

		// Copies the serialized values of source into target; references to objects of the cloned hierarchy go to their clones.
		internal static void CopyValues(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			FieldTable table = Of(source.GetType());
			if (table.m_copier == null)
			{
				table.m_copier = table.CompileCopier();
			}
			table.m_copier(source, target, map, depth);
		}

		// The copy as one compiled method per type (thousands of pooled clones are made at startup).
		private Action<object, object, Dictionary<Object, Object>, int> CompileCopier()
		{
			if (m_type.IsValueType)
			{
				return CopyByReflection;
			}
			try
			{
				ParameterExpression source = Expression.Parameter(typeof(object), "source");
				ParameterExpression target = Expression.Parameter(typeof(object), "target");
				ParameterExpression map = Expression.Parameter(typeof(Dictionary<Object, Object>), "map");
				ParameterExpression depth = Expression.Parameter(typeof(int), "depth");
				ParameterExpression from = Expression.Variable(m_type, "from");
				ParameterExpression to = Expression.Variable(m_type, "to");
				MethodInfo remap = typeof(FieldTable).GetMethod(nameof(Remap), BindingFlags.Static | BindingFlags.NonPublic);
				MethodInfo copyValue = typeof(FieldTable).GetMethod(nameof(CopyValue), BindingFlags.Static | BindingFlags.NonPublic);
				List<Expression> body = new List<Expression>
				{
					Expression.Assign(from, Expression.Convert(source, m_type)),
					Expression.Assign(to, Expression.Convert(target, m_type))
				};
				foreach (CopyField copy in m_copy)
				{
					FieldInfo field = copy.m_field;
					Expression value = Expression.Field(from, field);
					switch (copy.m_kind)
					{
						case CopyKind.Plain:
							break;
						case CopyKind.ObjectReference:
							value = Expression.Convert(Expression.Call(remap, Expression.Convert(value, typeof(object)), map), field.FieldType);
							break;
						default:
							value = Expression.Convert(Expression.Call(copyValue, Expression.Convert(value, typeof(object)), map, Expression.Add(depth, Expression.Constant(1))), field.FieldType);
							break;
					}
					body.Add(Expression.Assign(Expression.Field(to, field), value));
				}
				return Expression.Lambda<Action<object, object, Dictionary<Object, Object>, int>>(
					Expression.Block(new[] { from, to }, body), source, target, map, depth).Compile();
			}
			catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
			{
				return CopyByReflection;
			}
		}

		private static void CopyByReflection(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			CopyField[] fields = Of(source.GetType()).m_copy;
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo field = fields[i].m_field;
				object value = field.GetValue(source);
				switch (fields[i].m_kind)
				{
					case CopyKind.Plain:
						break;
					case CopyKind.ObjectReference:
						value = Remap(value, map);
						break;
					default:
						value = CopyValue(value, map, depth + 1);
						break;
				}
				field.SetValue(target, value);
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object obj && map.TryGetValue(obj, out Object clone))
			{
				return clone;
			}
			return value;
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null array, list or serializable-class field stays null in the copy. Unity's copy
			// gets an empty array or list, or a new instance of the class, instead.
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return value;
			}
			if (value is Object)
			{
				return Remap(value, map);
			}
			// Past depth 10 the copy shares the source's object instead of a new one. Unity stops
			// serializing at that depth and never shares a plain class instance between an object
			// and its copy.
			if (depth > 10)
			{
				return value;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (IsList(value.GetType()))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(value.GetType(), list.Count);
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map, depth + 1));
				}
				return copy;
			}
			Type type = value.GetType();
			object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyValues(value, instance, map, depth);
			return instance;
		}
	}
}
