// Stand-in for Unity's UnityEngine.Animator (engine not available here): Play records the state; every state lasts 0.25 s.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		internal const float k_stateLength = 0.25f;
		internal string m_state;

		public void Play(string stateName)
		{
			m_state = stateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(k_stateLength);
		}
	}
}
