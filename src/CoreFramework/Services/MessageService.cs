using CommonEvents;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Carries out the app-wide messages
	/// </summary>
	public sealed class MessageService : Service
	{
		public void PostMessage(Message message)
		{
			switch (message)
			{
				case Message.Quit:
					Application.Quit();
					break;
			}
		}
	}
}
