/*
 * Shows a button that opens the last-win window with a fixed message.
 */
using UnityEngine;

public class TestLoadPrefab : MonoBehaviour {
	void OnGUI () {
		if (Helper.TestButton(1, 1, "Show Last Win")) {
			#pragma warning disable 0618
			LastWinWindow.Show("hello");
		}
	}
}
