// Stand-in for Unity UI's UnityEngine.EventSystems.IPointerUpHandler (Unity UI not available here).
namespace UnityEngine.EventSystems
{
	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}
