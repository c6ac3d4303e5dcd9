/*
 * Declares native functions linked into the iOS build through the __Internal import, letting
 * scripts check WeChat installation, register an app and request authorization.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using LitJson;

public class WechatUnityIOS : MonoBehaviour
{
    [DllImport("__Internal", EntryPoint = "IsWechatInstalled")]
	public static extern bool IsWechatInstalled();
	
	[DllImport("__Internal", EntryPoint = "RegisterApp")]
	public static extern bool RegisterApp(string appID, string description);
	
	[DllImport("__Internal", EntryPoint = "SendAuthRequest" )]
    public static extern void SendAuthRequest();
}
