/*
 * Deactivates its GameObject at start when the current server name ends with "CN".
 */
using UnityEngine;

public class HideForCnVersion : MonoBehaviour
{
  void Start() {
  
    if (AppInfo.CurrentServer.EndsWith("CN")) {
      this.gameObject.SetActive(false);
    }
  }
}
