// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation (engine not available here): yieldable until the request is done.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}
}
