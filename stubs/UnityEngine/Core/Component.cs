// Stand-in for Unity's UnityEngine.Component (engine not available here).
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public Transform transform
		{
			get { return m_gameObject.m_transform; }
		}

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		/// <summary>
		/// Unlike Unity, where every component belongs to a GameObject, a component here may have
		/// none and keeps its own name.
		/// </summary>
		internal override string GetName()
		{
			return m_gameObject is null ? m_name : m_gameObject.m_name;
		}

		internal override void SetName(string value)
		{
			if (m_gameObject is null)
			{
				m_name = value;
			}
			else
			{
				m_gameObject.m_name = value;
			}
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}
	}
}
