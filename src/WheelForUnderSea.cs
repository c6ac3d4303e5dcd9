/*
 * Lays out a 16-cell multiplier wheel and a fixed set of winner markers from one round's server
 * result, then spins the wheel so the server-supplied cells stop under those markers. Setup turns
 * the board by a random multiple of 22.5 degrees plus AdjustOffset. Rotate undoes the random part
 * while adding five full turns. Initialize has to run before Rotate, since Rotate reads
 * RandomOffset.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using MyExtension;
using DG.Tweening;
using System.Collections.Generic;

public class WheelForUnderSea : MonoBehaviour {
	[SerializeField] private GameObject MultipleSample;
	[SerializeField] private GameObject WinnerSample;
	public Transform board;
	public static readonly int[] MAX_MULTIPLE = { 10, 30, 100 };
	public static readonly int[] MIN_MULTIPLE = {  1, 10,  30 };

	[HideInInspector] public List<int> Choices;
	[HideInInspector] public float AdjustOffset;
	[HideInInspector] public float RandomOffset;

	void Start () {}

  public void Initialize (JsonData resultData) {
		InitializeWheel (resultData);
		InitializeWinner (resultData);
	}
	
	private void InitializeWheel(JsonData resultData) {
		List<int> multiples = new List<int>();
		// round indexes MIN_MULTIPLE and MAX_MULTIPLE, so only 0, 1 and 2 are valid.
		int round = resultData["round"].ToInteger();

		//add randome circle offset
		this.RandomOffset = 22.5f * UnityEngine.Random.Range(0, 16);

		//generate random numbers
		for (int i = 0; i < 16; i++) {
			// The integer Random.Range excludes its upper bound, so round 0 filler values fall in
			// 1 to 9.
			multiples.Add(UnityEngine.Random.Range(WheelForUnderSea.MIN_MULTIPLE[round], WheelForUnderSea.MAX_MULTIPLE[round]));
		}

		//adjust numbers with server data
		if (round == 0) {
			// Round 0 needs at least eight winners; they fill cells 0 to 7, which sit at the same
			// angles as the round 0 winner markers.
			for (int i = 0; i < 8; i++) {
				multiples[i] = resultData["winners"][i]["multiple"].ToInteger();
			}
			this.AdjustOffset = 0f;
		}
		else if (round == 1){
			multiples[2] = resultData["winners"][0]["multiple"].ToInteger();
			multiples[4] = resultData["winners"][1]["multiple"].ToInteger();
			multiples[6] = resultData["winners"][2]["multiple"].ToInteger();
			// Cell 2 sits at 45+11.25 degrees, and the -11.25 shift puts it at 45, where
			// InitializeWinner places winner 0. Cells 4 and 6 likewise land at 90 and 135.
			this.AdjustOffset = -11.25f;
		}
		else if (round == 2){
			multiples[4] = resultData["winners"][0]["multiple"].ToInteger();
			this.AdjustOffset = -11.25f;
		}

		this.Choices = multiples;

		//instatiate wheel cells
		for (int i = 0; i < Choices.Count; i++) {
			var clone = Instantiate(this.MultipleSample, this.MultipleSample.transform.position, this.MultipleSample.transform.rotation);
			clone.transform.SetParent(this.board);
			clone.transform.localScale = new Vector3(1, 1, 1);
			// Each of the 16 cells spans 22.5 degrees, and the extra 11.25 centres it within its
			// slot.
			clone.transform.Rotate(0, 0, (360f * i / Choices.Count + 11.25f));
			this.RenderMultipleItem(i, clone);
		}
		//hide the sample wheel cell
		this.MultipleSample.SetActive(false);
		//add random board rotation
		this.board.Rotate(0f, 0f, this.RandomOffset + this.AdjustOffset);
	}

	private void InitializeWinner(JsonData resultData){
		int round = resultData["round"].ToInteger();

		//instantiate winner cells
		for (int i = 0; i < resultData["winners"].Count; i++) {
			var clone = Instantiate(this.WinnerSample, this.WinnerSample.transform.position, this.WinnerSample.transform.rotation);
			// Parented to this object rather than the board, so the markers stay still while the
			// board spins.
			clone.transform.SetParent(this.transform);
			clone.transform.localScale = new Vector3(1, 1, 1);

			if (round == 0) {
				clone.transform.Rotate(0, 0, 22.5f * i + 11.25f);
			} else if (round == 1) {
				if (i == 0) {
					clone.transform.Rotate(0, 0, 45);
				} else if (i == 1) {
					clone.transform.Rotate(0, 0, 90);
				} else {
					clone.transform.Rotate(0, 0, 135);
				}
			} else if (round == 2) {
				clone.transform.Rotate(0, 0, 90);
			}
			this.RenderWinnerItem(resultData["winners"][i], clone);
		}
		this.WinnerSample.SetActive(false);
	}

	public Tween Rotate () {
		// Setup turned the board by RandomOffset+AdjustOffset, so spinning 1800-RandomOffset more
		// leaves it at AdjustOffset plus five full turns from its rotation before Initialize.
		float rotation = 360*5f - this.RandomOffset;
		return this.board.DORotate(new Vector3(0, 0, rotation), 8f, RotateMode.Fast).SetRelative().SetEase (Ease.InOutExpo);
	}
	
	protected virtual void RenderMultipleItem (int index, GameObject clone) {
		Text containner = clone.GetComponent<Text> ();
		containner.text = this.Choices[index].ToString();
	}

	protected virtual void RenderWinnerItem (JsonData resultData, GameObject clone) {
		WinnerButton winnerButton = clone.GetComponentInChildren<WinnerButton>();
		winnerButton.renderStatus( resultData);
	}
}
