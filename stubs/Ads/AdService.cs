// Stand-in for an ad network SDK: it never has an ad to show.
using System;

namespace Ads
{
	public static class AdService
	{
		public static bool IsReady()
		{
			UnityEngine.Debug.Log("AdService: no ad to show");
			return false;
		}

		// Would play an ad, then call onFinished; with no ad it finishes at once.
		public static void Show(Action onFinished)
		{
			onFinished();
		}
	}
}
