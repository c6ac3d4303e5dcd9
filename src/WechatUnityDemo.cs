/*
 * Hooks the bound button so each click calls WechatUnity.SendAuthRequest.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class WechatUnityDemo : MonoBehaviour
{
    public Button btnBindWechat;

    void Start()
    {
        btnBindWechat.onClick.AddListener(() => {
			WechatUnity.SendAuthRequest();
		});
    }
}
