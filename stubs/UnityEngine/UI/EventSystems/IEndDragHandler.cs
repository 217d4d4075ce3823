// Stand-in for Unity UI's UnityEngine.EventSystems.IEndDragHandler (Unity UI not available here).
namespace UnityEngine.EventSystems
{
	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}
