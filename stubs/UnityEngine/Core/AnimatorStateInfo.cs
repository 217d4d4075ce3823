// Stand-in for Unity's UnityEngine.AnimatorStateInfo (engine not available here).
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly float m_length;

		internal AnimatorStateInfo(float length)
		{
			m_length = length;
		}

		public float length
		{
			get { return m_length; }
		}
	}
}
