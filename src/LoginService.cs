/*
 * Wraps Facebook SDK setup, login and token refresh, and each call first initializes the SDK if
 * needed and then retries itself. OnGUI exposes the three calls as test buttons. Callbacks report
 * success or failure, and the SDK's hide callback pauses game time while Unity is hidden.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class LoginService : MonoBehaviour
{
  void OnGUI(){
    if (Helper.TestButton(0, 0, "init")){
      InitFB(() => {
        Debug.Log("--init sucssess--");
      }, () => {
        Debug.Log("--init fail--");
      });
    }

    if (Helper.TestButton(0, 1, "login")){
      LoginFB(() => {
        Debug.Log("--login success--");
      }, ()=> {
        Debug.Log("--init fail--");
      });
    }

    if (Helper.TestButton(0, 2, "token refresh")){
      RefreshCurrentAccessToken();
    }
  }

  void Awake()
  {
  }

  public void InitFB(System.Action onSuccess = null, System.Action onFailure = null)
  {
    if (!FB.IsInitialized){
      FB.Init(delegate{
        if (FB.IsInitialized){
          // Calls itself again now that the SDK is up, so the else branch activates the app and
          // reports success.
          InitFB(onSuccess, onFailure);
        }else{
          Debug.Log("Failed to Initialize the Facebook SDK");
          onFailure?.Invoke();
        }
      }, OnHideUnity);
    }else{
      FB.ActivateApp();
      onSuccess?.Invoke();
    }
  }

  public void LoginFB(System.Action onSuccess = null, System.Action onFailure = null)
  {
    if (!FB.IsInitialized){
      InitFB(delegate{
        // Retries login once initialization succeeds. A failed init reports failure without
        // attempting login.
        LoginFB(onSuccess, onFailure);
      }, delegate{
        Debug.Log("Failed to Initialize the Facebook SDK");
        onFailure?.Invoke();
      });
    }else{
      var perms = new List<string>(){
        "public_profile",
        "email"
      };
      FB.LogInWithReadPermissions(perms, delegate (ILoginResult result){
        Debug.Log("Error: " + result.Error);
        Debug.Log("RawResult: " + result.RawResult);
        // Success is judged by FB.IsLoggedIn rather than result.Error, and any outcome without a
        // login is reported as a failure.
        if (FB.IsLoggedIn){
          AccessToken currentAccessToken = AccessToken.CurrentAccessToken;
          Debug.Log(currentAccessToken.UserId);
          foreach (string perm in currentAccessToken.Permissions)
          {
            Debug.Log(perm);
          }
          onSuccess?.Invoke();
        }else{
          	Debug.Log("User cancelled login");
            onFailure?.Invoke();
        }
      });
    }
  }

  public void RefreshCurrentAccessToken(){
    if (!FB.IsInitialized){
      // There is no failure callback here, so a failed init simply skips the refresh.
      InitFB(RefreshCurrentAccessToken);
    }else{
      FB.Mobile.RefreshCurrentAccessToken(delegate(IAccessTokenRefreshResult result){
        Debug.Log("Error: " + result.Error);
        Debug.Log("RawResult: " + result.RawResult);
      });
    }
  }

  private void OnHideUnity(bool isGameShown){
    if (!isGameShown){
      // A timeScale of 0 freezes time-scaled updates while the game is hidden, and 1 restores
      // normal speed.
      Time.timeScale = 0;
    }else{
      Time.timeScale = 1;
    }
  }
}
