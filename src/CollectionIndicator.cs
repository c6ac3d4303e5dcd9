using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts collected symbols and shows the count in the Text on its object.
/// </summary>
public class CollectionIndicator : MonoBehaviour {
	private int count;

	public void Render(int collected) {
		count += collected;
		GetComponent<Text>().text = count.ToString();
	}

	public void Reset() {
		count = 0;
		GetComponent<Text>().text = "0";
	}
}
