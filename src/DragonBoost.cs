/*
 * Registers a renderer for "spin_ok/dragon_boost" that returns a tween sequence: it shows "BOOST
 * X" with the data's boost value, waits two seconds, then clears the text.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;
using UnityEngine.UI;

public class DragonBoost : MonoBehaviour {
	[SerializeField] Text txtBoost;
	void Start () {
		GameSessionData.rendererMap ["spin_ok/dragon_boost"] = Render;
	}
	
	Sequence Render(JsonData data)
	{
		var sequence = DOTween.Sequence ();
		sequence.AppendCallback (()=>{
			txtBoost.text = string.Format("BOOST X{0}", data["boost"]);
		});
		sequence.AppendInterval (2);
		sequence.AppendCallback (()=>{
			txtBoost.text = string.Empty;
		});
		return sequence;
	}

}
