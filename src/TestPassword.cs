/*
 * Two test buttons: one opens the password editor, and the one labelled Logout opens the password
 * window.
 */
using UnityEngine;

public class TestPassword : MonoBehaviour {
	void OnGUI () {
		if (Helper.TestButton(1, 1, "Bind PW")) {
			#pragma warning disable 0618
			UserPasswordEditor.Show();
		}
		
		if (Helper.TestButton(1, 2, "Logout")) {
			#pragma warning disable 0618
			UserPassword.Show();
		}
	}
}
