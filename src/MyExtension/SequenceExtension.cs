using DG.Tweening;

namespace MyExtension {
	public static class SequenceExtension {
		/// <summary>
		/// Appends a step that pauses the sequence and then runs callback; the callback, or what
		/// it schedules, resumes the sequence with Play.
		/// </summary>
		public static Sequence AppendCallbackAndPause(this Sequence s, TweenCallback callback) {
			return s.AppendCallback(() => {
				s.Pause();
				callback();
			});
		}
	}
}
