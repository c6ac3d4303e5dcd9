using Ads;
using DG.Tweening;
using LitJson;

public static class CommonView
{
	// Renderer of "spin_ok/ad": shows an ad when the ad service has one, holding the flow until it ends.
	public static Sequence RenderAd(JsonData data)
	{
		Sequence seq = DOTween.Sequence();
		seq.AppendCallback(() => {
			if (AdService.IsReady()) {
				seq.Pause();
				AdService.Show(() => seq.Play());
			}
		});
		return seq;
	}
}
