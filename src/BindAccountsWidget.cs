/*
 * Shows at most one account-binding button. Start wires the Facebook and Wechat buttons to their
 * login calls with null callbacks, and Render hides all three, then, only for a "device" account,
 * shows Wechat when Wechat is installed and Facebook otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class BindAccountsWidget : MonoBehaviour {
  public Button btnFacebook;
  public Button btnWechat;
  public Button btnEmail;
  string accountType;

	void Start () {
		btnFacebook.onClick.AddListener(() => {AccountData.LoginByFB(null, null);});
    btnWechat.onClick.AddListener(() => {AccountData.LoginByWechat(null, null);});
    Render();
	}

	void Update () {
    // Re-renders every frame once the account record is ready.
    if (SingletonRecordData<AccountRecord>.Ready) {
      accountType = AccountData.AccountType;
      Render();
    }
	}

  void Render() {
    HideAll();
    if (AccountData.AccountType == "device") {
      if (WechatUnity.IsWechatInstalled()) {
        btnWechat.gameObject.SetActive(true);
      } else {
        btnFacebook.gameObject.SetActive(true);
      }
    }
  }

  void HideAll() {
    btnFacebook.gameObject.SetActive(false);
    btnWechat.gameObject.SetActive(false);
    btnEmail.gameObject.SetActive(false);
  }
}
