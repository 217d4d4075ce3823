// Stand-in for DOTween's DG.Tweening.Plugins.Options (the package is not available here): the option types that name a tween's kind.
namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions
	{
	}

	public struct VectorOptions
	{
	}
}
