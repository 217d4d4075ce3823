// Stand-in for the PlayFab SDK's JSON serializer (PlayFab.Json.PlayFabSimpleJson), handing on to System.Text.Json.
using System.Text.Json;

namespace PlayFab.Json
{
	public static class PlayFabSimpleJson
	{
		public static string SerializeObject(object json)
		{
			return JsonSerializer.Serialize(json);
		}
	}
}
