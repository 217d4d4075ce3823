// Stand-in for Unity Ads (UnityEngine.Advertisements, the ad network): the game's code imports the namespace and
// calls nothing in it yet, so its entry point stands here without members.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
	}
}
