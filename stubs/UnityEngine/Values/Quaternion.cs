// Stand-in for Unity's UnityEngine.Quaternion (engine not available here); only the identity rotation is passed, never read.
namespace UnityEngine
{
	public struct Quaternion
	{
		public static Quaternion identity { get { return default(Quaternion); } }
	}
}
