/*
 * Sets the attached camera's orthographic size from the screen's height-to-width ratio at start,
 * and again whenever the screen width changes.
 */
using UnityEngine;

public class AspectRatio : MonoBehaviour {

	private float _lastScreenWidth;
	void Start () {
		_lastScreenWidth = Screen.width;
		AdjustScale ();	
	}
	
	void Update () {
		if (_lastScreenWidth != Screen.width) {
			_lastScreenWidth = Screen.width;
			AdjustScale ();
		}
	}

	void AdjustScale()
	{
		int height = Screen.height * 1280 / 720;
		float size = (float)( height * 3.6 / Screen.width);
		GetComponent<Camera> ().orthographicSize = size;
	}
}
