using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A tagged effect on a symbol: Render shows the effect object for duration seconds.
/// </summary>
public class SymbolEffect : MonoBehaviour {
	public List<string> Tags = new List<string>();
	public GameObject effect;
	public float duration = 2f;

	public Tween Render() {
		Sequence actions = DOTween.Sequence();
		actions.AppendCallback(() => effect.SetActive(true));
		actions.AppendInterval(duration);
		actions.AppendCallback(() => effect.SetActive(false));
		return actions;
	}
}
