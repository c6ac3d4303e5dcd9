// Stand-in for Unity's engine (coroutines and yield instructions), written from the callers in src/, not from Unity's source.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Something a coroutine can yield and wait on until isDone (WWW, AsyncOperation; other stand-ins may add theirs).
	internal interface IYieldWait { bool isDone { get; } }

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : IYieldWait
	{
		internal bool done;
		public bool isDone { get { return done; } }
	}

	// What StartCoroutine returns: one running coroutine with its stack of nested enumerators.
	internal sealed class Routine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;

		internal bool Ready()
		{
			if (wait is Routine r) return r.done;
			if (frame >= Time.frameCount) return false;
			if (wait is WaitForSeconds) return Time.timeValue + 1e-5 >= until;
			if (wait is IYieldWait w) return w.isDone;
			return true;
		}

		// Runs to the next yield (or the end); a yielded IEnumerator runs nested.
		internal void Resume()
		{
			while (!done)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogError(ex); Finish(); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) Finish();
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				wait = y;
				frame = Time.frameCount;
				if (y is WaitForSeconds ws) until = Time.timeValue + ws.seconds;
				if (y is Routine r && r.done) wait = null;
				return;
			}
		}

		internal void Finish()
		{
			if (done) return;
			done = true;
			Engine.routines.Remove(this);
			foreach (Routine r in Engine.routines.ToArray()) if (r.wait == this && !r.done) r.Resume();
		}
	}

	public static partial class Engine
	{
		internal static readonly List<Routine> routines = new List<Routine>();

		internal static object StartRoutine(MonoBehaviour owner, IEnumerator e)
		{
			if (e == null) return null;
			var r = new Routine { owner = owner };
			r.stack.Push(e);
			routines.Add(r);
			r.Resume();
			return r;
		}

		internal static void StopRoutines(MonoBehaviour owner)
		{
			foreach (Routine r in routines.ToArray()) if (r.owner == (object)owner) { r.done = true; routines.Remove(r); }
		}

		static void RunRoutines()
		{
			foreach (Routine r in routines.ToArray())
				if (!r.done && r.Ready()) r.Resume();
		}
	}
}
