// Stand-in for Unity's UnityEngine.Behaviour (engine not available here): a component that can be enabled or disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		// A disabled behaviour gets no Start, Update or LateUpdate (Awake and OnDestroy still come, as in Unity).
		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}
	}
}
