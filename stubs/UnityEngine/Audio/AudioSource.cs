// Stand-in for Unity's UnityEngine.AudioSource (engine not available here): logs what it plays and stops, as the device's speaker would sound it.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }

		public bool loop { get; set; }

		public void Play()
		{
			Debug.Log("AudioSource: plays " + clip.name + (loop ? ", looping" : string.Empty));
		}

		public void Stop()
		{
			Debug.Log("AudioSource: stops " + clip.name);
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			Debug.Log("AudioSource: plays " + oneShot.name);
		}
	}
}
