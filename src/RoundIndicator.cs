using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the respin round (round 0 reads "1") in the Text on its object.
/// </summary>
public class RoundIndicator : MonoBehaviour {
	public void Render(int round) {
		GetComponent<Text>().text = (round + 1).ToString();
	}

	public void Reset() {
		GetComponent<Text>().text = string.Empty;
	}
}
