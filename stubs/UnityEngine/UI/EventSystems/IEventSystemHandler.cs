// Stand-in for Unity UI's UnityEngine.EventSystems.IEventSystemHandler (Unity UI not available here).
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}
