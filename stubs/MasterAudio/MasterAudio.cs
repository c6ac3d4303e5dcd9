// Stand-in for Master Audio (DarkTonic.MasterAudio), a sound device: logs each fired event or sound; plays nothing.
using UnityEngine;

namespace DarkTonic.MasterAudio {
	public static class MasterAudio {
		public static void FireCustomEvent(string customEventName, Vector3 originPoint = default(Vector3), bool logDupe = true) {
			Debug.Log("MasterAudio event " + customEventName);
		}

		public static void PlaySound(string sType) {
			Debug.Log("MasterAudio sound " + sType);
		}
	}
}
