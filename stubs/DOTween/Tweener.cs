// Stand-in for DOTween's DG.Tweening.Tweener (the package is not available here).
namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
	}
}
