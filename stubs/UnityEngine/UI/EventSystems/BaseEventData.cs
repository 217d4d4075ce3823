// Stand-in for Unity UI's UnityEngine.EventSystems.BaseEventData (Unity UI not available here).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}
}
