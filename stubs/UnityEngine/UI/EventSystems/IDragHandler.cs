// Stand-in for Unity UI's UnityEngine.EventSystems.IDragHandler (Unity UI not available here).
namespace UnityEngine.EventSystems
{
	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}
}
