/*
 * Builds a ring of labelled items on a board once, then spins the board so a chosen item lands at
 * a target angle. Initialize must run before Rotate, and index0Degree carries the angle of item 0
 * from one spin to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine.UI;

public class WheelForDoubleFate : MonoBehaviour {
	[SerializeField]
	private Sprite[] images;
	public GameObject sample;

	public List<long> choices;
	public Transform board;

	bool isIntialnized = false;
	public float indexNTargetDegree =  90f; 
	private float index0Degree = 90f;
	/// <summary>
	/// Resets the board rotation and the item-0 angle on every call, but creates the clones only on
	/// the first call.
	/// </summary>
	public void Initialize (){
		this.board.rotation = new Quaternion (0,0,0,0);
		index0Degree = 90f;
		if (this.isIntialnized == true) {
			return;
		}
		this.isIntialnized = true;

		for (int i = 0; i < this.choices.Count; i++) {
			var clone = Instantiate(this.sample, this.sample.transform.position, Quaternion.identity);

			clone.transform.SetParent(this.board);
			clone.transform.localScale = new Vector3(1, 1, 1);
			clone.transform.Rotate(0,0,360 * i / this.choices.Count);

			this.RenderItem(i, clone);
		}

		this.sample.SetActive(false);
	}

	public Tween Rotate (int indexN) {
		// Example with 8 choices, item 0 at 90 and N=2: item N sits at 180, the spin is
		// 90+1800-180=1710 degrees, and item 0 ends at 0.
		float rotateNfromIndex0 = index0Degree + 360f * indexN / this.choices.Count;
		float angleNtoTarget = indexNTargetDegree + 360*5 - rotateNfromIndex0;
		index0Degree = indexNTargetDegree - 360f * indexN / this.choices.Count;
		MasterAudio.FireCustomEvent ("wheel_rotate", Vector3.zero, true);
		return this.board.DORotate (new Vector3 (0, 0, angleNtoTarget), 6f, RotateMode.Fast).SetEase(Ease.OutExpo).SetRelative();
	}

	private void RenderItem (int index, GameObject clone) {
		var containner = clone.GetComponent<Text>();
		var image = clone.transform.FindChild("Image").GetComponent<Image>();
		containner.text = string.Format("x{0}", this.choices[index]);
		// Sprites alternate between the first two entries by even or odd index.
		image.sprite = this.images[index % 2];
	}
}
