/*
 * Shows a super-bonus choice whose free-game count and boost icons change during play. Initialize
 * restores every boost and the configured starting count, AddFreeGame increments the displayed
 * number, and RemoveMultiPliers hides one boost by index.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
public class FiveFrogsSuperBonusChoice : FiveFrogsBonusChoice
{
    public GameObject freeTimes;
    public GameObject[] boosts;
    [SerializeField]
    int originalCount;

    // Use this for initialization
    public override void Initialize()
    {
        base.Initialize();
        foreach (var item in boosts)
        {
            item.SetActive(true);
        }
        TextMeshProUGUI temptime = freeTimes.transform.GetComponent<TextMeshProUGUI>();
        temptime.text = originalCount.ToString();
    }
    public void AddFreeGame()
    {
        TextMeshProUGUI timescomp = freeTimes.transform.GetComponent<TextMeshProUGUI>();
        // The count is stored only in the text, so the text must hold an integer or int.Parse
        // throws.
        timescomp.text = (int.Parse(timescomp.text) + 1).ToString();
    }
    public void RemoveMultiPliers(int index)
    {
        boosts[index].SetActive(false);
    }
}
