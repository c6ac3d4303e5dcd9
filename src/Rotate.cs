using UnityEngine;

/// <summary>
/// Spins the object about z at RotateSpeed degrees per second, independent of frame rate.
/// </summary>
public class Rotate : MonoBehaviour {

    public float RotateSpeed = 30;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(new Vector3(0, 0, RotateSpeed * Time.deltaTime));
	
	}
}
