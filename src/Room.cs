using UnityEngine;

/// <summary>
/// Room is an empty component with no behaviour of its own yet.
/// </summary>
public class Room : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
