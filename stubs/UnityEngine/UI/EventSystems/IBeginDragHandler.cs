// Stand-in for Unity UI's UnityEngine.EventSystems.IBeginDragHandler (Unity UI not available here).
namespace UnityEngine.EventSystems
{
	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}
}
