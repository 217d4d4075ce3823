/*
 * Treats a cloud script result as successful when it carries no error.
 */
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using CoreFramework;

namespace FrameworkOverlay
{
	public static class PlayFabExtension
	{
		public static bool IsSuccess(this ExecuteCloudScriptResult result)
		{
			return result.Error == null;
		}
	}
}
