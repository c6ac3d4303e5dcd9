/*
 * Deactivates its GameObject at start in non-debug builds.
 */
using UnityEngine;

public class HideDebugButtons : MonoBehaviour
{
		void Start ()
		{
				if (Debug.isDebugBuild == false) {
						this.gameObject.SetActive (false);
				}
		}
}
