// Stand-in for Unity IAP's IExtensionProvider (UnityEngine.Purchasing, billing): the stores' extensions, none used here.
namespace UnityEngine.Purchasing
{
	public interface IExtensionProvider
	{
	}
}
