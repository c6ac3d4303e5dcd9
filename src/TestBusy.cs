using UnityEngine;

/// <summary>
/// Shows the busy indicator once on start, passing false.
/// </summary>
public class TestBusy : MonoBehaviour {
	// Use this for initialization
	void Start () {
		#pragma warning disable 0618
		BusyIndicator.Show(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
