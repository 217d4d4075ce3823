// Stand-in for DOTween's DG.Tweening.Core.DOTweenComponent (the package is not available here): the hidden updater.
using UnityEngine;

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			TweenManager.Update(Time.deltaTime);
		}
	}
}
