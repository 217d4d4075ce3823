// Stand-in for Unity Ads' ShowResult (UnityEngine.Advertisements).
namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Finished
	}
}
