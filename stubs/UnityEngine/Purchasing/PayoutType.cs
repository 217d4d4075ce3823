// Stand-in for Unity IAP's PayoutType (UnityEngine.Purchasing, billing).
namespace UnityEngine.Purchasing
{
	public enum PayoutType
	{
		Other,
		Currency
	}
}
