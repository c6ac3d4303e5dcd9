using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One crop of the crop chooser; its button raises OnCropSelected with the crop's name.
/// </summary>
public class CropChoosen : MonoBehaviour
{
	public Button btnChoose;
	public GameObject arrow;
	public Action<string> OnCropSelected;

	// Start, not Awake, so the button set up with the scene is there.
	void Start()
	{
		btnChoose.onClick.AddListener(() => {
			if (OnCropSelected != null) {
				OnCropSelected(name);
			}
		});
	}

	public void RenderChooseCrop()
	{
		gameObject.SetActive(true);
		btnChoose.interactable = true;
	}

	public void RenderArrow(bool on)
	{
		arrow.SetActive(on);
	}
}
