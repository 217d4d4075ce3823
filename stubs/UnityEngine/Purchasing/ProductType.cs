// Stand-in for Unity IAP's ProductType (UnityEngine.Purchasing, billing).
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable
	}
}
