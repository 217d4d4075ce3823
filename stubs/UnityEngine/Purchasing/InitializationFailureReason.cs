// Stand-in for Unity IAP's InitializationFailureReason (UnityEngine.Purchasing, billing): the stand-in store never fails to start.
namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
	}
}
