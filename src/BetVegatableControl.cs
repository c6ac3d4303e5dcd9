using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bet area of the crop game: shows the crop bet on and the amount.
/// </summary>
public class BetVegatableControl : MonoBehaviour
{
	public Text txtKind;
	public Text txtNum;

	public void SetBetVegatableKind(string kind)
	{
		txtKind.text = kind;
	}

	public void SetBetVegatableNum(int num)
	{
		txtNum.text = num.ToString();
	}
}
