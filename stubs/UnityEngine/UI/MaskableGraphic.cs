// Stand-in for Unity UI's UnityEngine.UI.MaskableGraphic (Unity UI not available here).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
