// Stand-in for DOTween's extension methods (DG.Tweening): tween settings, sequence building, control, shortcuts.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : Math.Max(1, loops); return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		// A root tween waits the delay out in a sequence of its own.
		public static Tween SetDelay(this Tween t, float delay) { return DOTween.Sequence().AppendInterval(delay).Append(t); }

		// A tween added to a sequence belongs to it; null tweens and callbacks are ignored.
		public static Sequence Append(this Sequence s, Tween t) { if (t != null) s.Add(s.duration, t, null); return s; }
		public static Sequence Join(this Sequence s, Tween t) { if (t != null) s.Add(s.lastStart, t, null); return s; }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { if (t != null) s.Add(atPosition, t, null); return s; }
		public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += Math.Max(0, interval); return s; }
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { if (callback != null) s.Add(s.duration, null, callback); return s; }
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			Tween r = t.Root;
			if (!r.killed && !r.done) r.playing = true;
			return t;
		}
		public static T Pause<T>(this T t) where T : Tween { t.Root.playing = false; return t; }
	}

	public static class ShortcutExtensions
	{
		/// <summary>
		/// Unlike DOTween, whose shortcuts record the transform as the tween's target, this stub
		/// sets no target, so DOTween.Kill or Complete given the transform finds nothing; only an
		/// id from SetId matches.
		/// </summary>
		public static Tween DOMoveX(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.position.x, x => { Vector3 p = target.position; target.position = new Vector3(x, p.y, p.z); }, endValue, duration);
		}
		public static Tween DOMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.position.y, y => { Vector3 p = target.position; target.position = new Vector3(p.x, y, p.z); }, endValue, duration);
		}
		public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localPosition.y, y => { Vector3 p = target.localPosition; target.localPosition = new Vector3(p.x, y, p.z); }, endValue, duration);
		}
		public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);
		}
		public static Tween DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}
		// Euler angles: relative turns by endValue (1080 = three turns); absolute takes the shortest way.
		public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
		{
			return DOTween.To(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration,
				(f, e, rel) => rel ? f + e : new Vector3(f.x + Wrap(e.x - f.x), f.y + Wrap(e.y - f.y), f.z + Wrap(e.z - f.z)));
		}
		static float Wrap(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }
	}

	public static class ShortcutExtensions46
	{
		public static Tween DOFade(this Image target, float endValue, float duration)
		{
			return DOTween.To(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}
		/// <summary>
		/// SetRelative has no effect on this colour tween in this stub, which always takes the end
		/// colour as absolute, whereas DOTween adds it to the start colour.
		/// </summary>
		public static Tween DOColor(this Image target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, c => target.color = c, endValue, duration);
		}
	}

	public static class ShortcutExtensionsTMPText
	{
		public static Tween DOFade(this TextMeshProUGUI target, float endValue, float duration)
		{
			return DOTween.To(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}
		public static Tween DOColor(this TextMeshProUGUI target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, c => target.color = c, endValue, duration);
		}
	}
}
