// Stand-in for Unity Ads' ShowOptions (UnityEngine.Advertisements): the callback that receives an ad's result.
using System;

namespace UnityEngine.Advertisements
{
	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}
}
