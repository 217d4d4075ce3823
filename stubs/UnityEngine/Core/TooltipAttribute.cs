// Stand-in for Unity's UnityEngine.TooltipAttribute (engine not available here): an inspector tooltip.
namespace UnityEngine
{
	public class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}
}
