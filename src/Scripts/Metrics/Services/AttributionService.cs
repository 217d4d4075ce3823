using CoreFramework;
using UnityEngine;

namespace FrameworkOverlay
{
	/// <summary>
	/// Reports the install's key events to the attribution network. Its SDK is not on these machines: the events are logged.
	/// </summary>
	public sealed class AttributionService : Service
	{
		private const string k_eventCompleteTutorial = "CompleteTutorial";

		public void LogCompleteTutorialEvent()
		{
			LogCustomEvent(k_eventCompleteTutorial);
		}

		public void LogCustomEvent(string eventName)
		{
			Debug.Log("Attribution event: " + eventName);
		}
	}
}
