// Stand-in for Unity's UnityEngine.Quaternion (engine not available here): a rotation kept as Euler angles; only the identity rotation is passed.
namespace UnityEngine
{
	public struct Quaternion
	{
		internal Vector3 m_eulerAngles;

		internal Quaternion(Vector3 eulerAngles)
		{
			m_eulerAngles = eulerAngles;
		}

		public static Quaternion identity { get { return default(Quaternion); } }
	}
}
