// Stand-in for Unity UI's UnityEngine.EventSystems.IPointerDownHandler (Unity UI not available here).
namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
