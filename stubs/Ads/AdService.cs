// Stand-in for an ad network SDK: it always has an ad, which is logged and finishes on a later frame.
using System;
using UnityEngine;

namespace Ads
{
	public static class AdService
	{
		public static bool IsReady()
		{
			return true;
		}

		public static void Show(Action onFinished)
		{
			Debug.Log("AdService: showing an ad");
			Engine.Post(onFinished);
		}
	}
}
