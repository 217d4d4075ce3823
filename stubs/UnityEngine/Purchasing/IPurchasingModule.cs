// Stand-in for Unity IAP's IPurchasingModule (UnityEngine.Purchasing.Extension, billing).
namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}
