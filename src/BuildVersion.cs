/*
 * Shows the build version from a text resource in this object's Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildVersion : MonoBehaviour
{
	public BuildVersion ()
	{
	}

	private void Start () {
        Text build = this.GetComponent<Text>();
        // Reads the resource named build_version and treats it as a TextAsset.
        TextAsset txtAsset = Resources.Load("build_version") as TextAsset;    //text file name
        build.text = "BUILD: " + txtAsset.text;
	}
}
