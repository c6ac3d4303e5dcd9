/*
 * Draws account test buttons on each GUI pass, but only once the account record is ready; which
 * buttons appear depends on the current account type.
 */
using UnityEngine;

public class TestAccounts : MonoBehaviour {
	void OnGUI () {
		if (SingletonRecordData<AccountRecord>.Ready) {
			if (AccountData.AccountType == "device") {
				if (Helper.TestButton(1, 0, "Log In By Email"))
					#pragma warning disable 0618
					AccountData.LoginByEmail("tester@mail.example", "password", null, null);
				if (Helper.TestButton(1, 1, "Log In By Facebook")) 
					#pragma warning disable 0618
					AccountData.LoginByFB(null, null);
				if (Helper.TestButton(1, 2, "Log In By Wechat")) 
					#pragma warning disable 0618
					AccountData.LoginByWechat(null, null);
			} else if (AccountData.AccountType == "invalid") {
				if (Helper.TestButton(0, 1, "invalid")) 
					#pragma warning disable 0618
					return;
			} else {
				// Any type other than device or invalid counts as logged in, so logging out means
				// switching back to device login.
				if (Helper.TestButton(1, 3, "Log Out"))
					#pragma warning disable 0618
					AccountData.LoginByDevice(null, null);
			}
		}
	}
}
