// Stand-in for Unity's UnityEngine.Time (engine not available here): advances with the frames the host runs.
namespace UnityEngine
{
	public sealed class Time
	{
		// Kept in double so that fixed steps add up exactly enough for WaitForSeconds and timed Destroy.
		internal static double s_now;
		private static float s_deltaTime;

		private Time()
		{
		}

		public static float time
		{
			get { return (float)s_now; }
		}

		public static float deltaTime
		{
			get { return s_deltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_deltaTime; }
		}

		internal static void Advance(float deltaTime)
		{
			s_deltaTime = deltaTime;
			s_now += deltaTime;
		}
	}
}
