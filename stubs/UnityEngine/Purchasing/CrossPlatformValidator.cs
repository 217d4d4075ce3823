// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): the game imports the namespace and
// validates its receipts on its server instead, so its validator stands here without members.
namespace UnityEngine.Purchasing.Security
{
	public class CrossPlatformValidator
	{
	}
}
