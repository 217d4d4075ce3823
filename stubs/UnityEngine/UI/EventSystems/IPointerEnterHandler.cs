// Stand-in for Unity UI's UnityEngine.EventSystems.IPointerEnterHandler (Unity UI not available here).
namespace UnityEngine.EventSystems
{
	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}
}
