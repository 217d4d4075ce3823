// Stand-in for Unity UI's UnityEngine.EventSystems.PointerEventData (Unity UI not available here).
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 scrollDelta { get; set; }
	}
}
