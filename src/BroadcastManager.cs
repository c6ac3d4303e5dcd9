namespace BaseData
{
	/// <summary>
	/// Nestable mute of the in-game broadcasts: each BeginMute needs its EndMute.
	/// </summary>
	public static class BroadcastManager
	{
		static int _muteCount;

		public static bool IsMuted {
			get { return _muteCount > 0; }
		}

		public static void BeginMute()
		{
			_muteCount++;
		}

		public static void EndMute()
		{
			_muteCount--;
		}
	}
}
