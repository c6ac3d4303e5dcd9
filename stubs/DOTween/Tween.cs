// Stand-in for DOTween (DG.Tweening): tweens and sequences on a timeline that the engine's frame loop drives.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public enum Ease { OutQuad, Linear, InQuart, OutExpo, InOutExpo }
	public enum RotateMode { Fast }

	// One loop lasts Duration; a root tween advances by the frame time, a nested one by its sequence.
	// Pause/Play on a nested tween act on its root.
	public abstract class Tween
	{
		internal const float Eps = 1e-5f;
		internal object id;
		internal TweenCallback onComplete;
		internal int loops = 1;
		internal bool relative;
		internal Ease ease = Ease.OutQuad;
		internal Sequence parent;
		internal bool playing = true, killed, done, started;
		internal double elapsed;   // root: time played
		internal float reached;    // time reached by the last move, loops counted
		protected float pos;       // time reached inside the current loop
		int loop;

		protected Tween() { DOTween.active.Add(this); }

		internal abstract float Duration { get; }
		internal float FullDuration { get { return loops < 0 ? Duration : Duration * loops; } }
		internal Tween Root { get { return parent == null ? this : parent.Root; } }
		internal bool Halted { get { Tween r = Root; return r.killed || r.done || !r.playing; } }

		protected virtual void Startup() {}
		protected abstract bool Run(float local);   // false: the root was paused, killed or completed meanwhile
		protected abstract void JumpToEnd(bool withCallbacks);
		protected virtual void ResetLoop() {}

		internal bool MoveTo(float target)
		{
			if (done) return true;
			if (!started) { started = true; Startup(); }
			float d = Duration;
			for (;;) {
				float local = target - loop * d;
				if (local > d - Eps) local = d;
				if (!Run(local)) { reached = loop * d + pos; return false; }
				if (local < d) { reached = target; return true; }
				loop++;
				if (loops >= 0 && loop >= loops) { reached = FullDuration; Finish(); return !Halted; }
				ResetLoop();
				if (d < Eps) { reached = target; return true; }   // an endless empty loop runs once a move
			}
		}

		internal void Restart() { loop = 0; done = false; ResetLoop(); }

		// Jumps to the end: tweens take their end values, their OnComplete runs; the sequences' own
		// callbacks not yet reached run only withCallbacks. Remaining loops are not replayed.
		internal void End(bool withCallbacks)
		{
			if (done || killed) return;
			if (!started) { started = true; Startup(); }
			JumpToEnd(withCallbacks);
			reached = FullDuration;
			Finish();
		}

		void Finish()
		{
			done = true;
			if (parent == null) { playing = false; DOTween.active.Remove(this); }
			if (onComplete != null) onComplete();
		}

		internal void Kill(bool complete)
		{
			if (complete) End(false);
			killed = true;
			playing = false;
			DOTween.active.Remove(this);
		}

		internal static float Eval(Ease e, float k)
		{
			switch (e) {
				case Ease.Linear: return k;
				case Ease.InQuart: return k * k * k * k;
				case Ease.OutExpo: return 1 - (float)Math.Pow(2, -10 * k);
				case Ease.InOutExpo: return k < 0.5f ? (float)Math.Pow(2, 20 * k - 10) / 2 : 1 - (float)Math.Pow(2, 10 - 20 * k) / 2;
				default: return 1 - (1 - k) * (1 - k);
			}
		}
	}

	// A value tween: reads its start (and, if relative, its end) when it starts.
	sealed class Tweener<T> : Tween
	{
		readonly DOGetter<T> get;
		readonly DOSetter<T> set;
		readonly T end;
		readonly float duration;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, bool, T> target;
		T from, to;

		internal Tweener(DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, bool, T> target)
		{
			this.get = get; this.set = set; this.end = end; this.duration = Math.Max(0, duration);
			this.lerp = lerp; this.target = target;
		}

		internal override float Duration { get { return duration; } }
		protected override void Startup() { from = get(); to = target(from, end, relative); }
		protected override bool Run(float local)
		{
			pos = local;
			set(local >= duration ? to : lerp(from, to, Eval(ease, local / duration)));
			return true;
		}
		protected override void JumpToEnd(bool withCallbacks) { set(to); }
	}

	public sealed class Sequence : Tween
	{
		class Item { public float at, len; public Tween tween; public TweenCallback cb; public int state; } // 0 waiting, 1 running, 2 done
		readonly List<Item> items = new List<Item>();
		internal float duration, lastStart;

		internal Sequence() {}
		internal override float Duration { get { return duration; } }

		internal void Add(float at, Tween t, TweenCallback cb)
		{
			Item it = new Item { at = at, tween = t, cb = cb };
			if (t != null) {
				DOTween.active.Remove(t);
				t.parent = this;
				it.len = t.FullDuration;
				lastStart = at;
			}
			int i = items.Count;
			while (i > 0 && items[i - 1].at > at) i--;
			items.Insert(i, it);
			duration = Math.Max(duration, at + it.len);
		}

		// Steps from event to event (starts and ends of items) so that a callback sees the tweens
		// before it done and those after it not started, and a pause stops exactly there.
		protected override bool Run(float local)
		{
			for (;;) {
				float next = float.MaxValue;
				foreach (Item it in items)
					if (it.state == 0) next = Math.Min(next, it.at);
					else if (it.state == 1) next = Math.Min(next, it.at + it.len);
				float to = Math.Min(next, local);
				for (int i = 0; i < items.Count; i++)
					if (items[i].state == 1 && !Advance(items[i], to)) return false;
				pos = to;
				if (next > local + Eps) return true;
				for (int i = 0; i < items.Count; i++) {
					Item it = items[i];
					if (it.state != 0 || it.at > to + Eps) continue;
					if (it.cb != null) {
						it.state = 2;
						it.cb();
						if (Halted) return false;
					} else {
						it.state = 1;
						if (!Advance(it, to)) return false;
					}
				}
			}
		}

		bool Advance(Item it, float to)
		{
			bool ends = to >= it.at + it.len - Eps;
			if (!it.tween.MoveTo(ends ? it.len : Math.Max(0, to - it.at))) { pos = it.at + it.tween.reached; return false; }
			if (ends) it.state = 2;
			return true;
		}

		protected override void JumpToEnd(bool withCallbacks)
		{
			for (int i = 0; i < items.Count; i++) {
				Item it = items[i];
				if (it.state == 2) continue;
				it.state = 2;
				if (it.cb != null) { if (withCallbacks) it.cb(); }
				else it.tween.End(withCallbacks);
			}
		}

		protected override void ResetLoop()
		{
			foreach (Item it in items) {
				it.state = 0;
				if (it.tween != null) it.tween.Restart();
			}
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween>();   // root tweens alive

		static DOTween()
		{
			Engine.TweenUpdate = Update;
			Engine.TweenReset = KillAllSilently;
		}

		// Tweens autoplay: one made (or played again) during a frame first moves on the next update.
		static void Update(float dt)
		{
			foreach (Tween t in active.FindAll(x => x.playing)) {
				if (t.Halted || t.parent != null) continue;
				t.elapsed += dt;
				try {
					if (!t.MoveTo((float)t.elapsed)) t.elapsed = t.reached;
				} catch (Exception e) {
					Debug.LogError(e);
					t.Kill(false);
				}
			}
		}

		static void KillAllSilently()
		{
			foreach (Tween t in active) { t.killed = true; t.playing = false; }
			active.Clear();
		}

		public static Sequence Sequence() { return new Sequence(); }

		public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new Tweener<float>(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k, (f, e, rel) => rel ? f + e : e);
		}

		public static Tween To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
		{
			return new Tweener<long>(getter, setter, endValue, duration, (a, b, k) => a + (long)Math.Round((b - a) * (double)k), (f, e, rel) => rel ? f + e : e);
		}

		internal static Tween To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, Func<Vector3, Vector3, bool, Vector3> target = null)
		{
			return new Tweener<Vector3>(getter, setter, endValue, duration,
				(a, b, k) => new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k),
				target ?? ((f, e, rel) => rel ? f + e : e));
		}

		internal static Tween To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return new Tweener<Color>(getter, setter, endValue, duration,
				(a, b, k) => new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k),
				(f, e, rel) => e);
		}

		public static int Kill(object targetOrId, bool complete)
		{
			return Each(t => Equals(t.id, targetOrId), t => t.Kill(complete));
		}

		// Tweens with endless loops are never completed.
		public static int Complete(object targetOrId)
		{
			return Each(t => Equals(t.id, targetOrId) && t.loops >= 0, t => t.End(false));
		}

		public static int CompleteAll(bool withCallbacks)
		{
			return Each(t => t.loops >= 0, t => t.End(withCallbacks));
		}

		static int Each(Predicate<Tween> match, Action<Tween> act)
		{
			int n = 0;
			foreach (Tween t in active.FindAll(match))
				if (!t.killed && !t.done) { act(t); n++; }
			return n;
		}
	}
}
