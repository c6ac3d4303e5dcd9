using UnityEngine;

/// <summary>
/// Empty test component; Start and Update do nothing yet.
/// </summary>
public class TestThreeWheel : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
