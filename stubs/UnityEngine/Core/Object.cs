// Stand-in for Unity's UnityEngine.Object (engine not available here): names, Instantiate, Destroy and "destroyed equals null".
namespace UnityEngine
{
	public class Object
	{
		internal string m_name = string.Empty;
		internal bool m_destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_name;
		}

		internal virtual void SetName(string value)
		{
			m_name = value;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		// Alive: not null and not destroyed.
		internal static bool IsAlive(Object obj)
		{
			return !(obj is null) && !obj.m_destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xAlive = IsAlive(x);
			bool yAlive = IsAlive(y);
			if (!xAlive || !yAlive)
			{
				return xAlive == yAlive;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent);
		}

		// As Unity: the object goes at the end of the frame (or after t seconds).
		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (target is Component component)
			{
				go = component.m_gameObject;
			}
			if (go is null)
			{
				return;
			}
			go.m_transform.RootTransform().m_gameObject.m_dontDestroyOnLoad = true;
		}
	}
}
