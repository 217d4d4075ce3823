using System.Collections.Generic;
using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// Builds the data of the messages players send each other
	/// </summary>
	public sealed class UserMessageFactory : Factory
	{
		public Dictionary<string, object> CreateGameInvite()
		{
			return new JsonDictionary { { UserMessageIdentifiers.k_keyGameID, GameSettings.Instance().m_gameID } };
		}
	}
}
