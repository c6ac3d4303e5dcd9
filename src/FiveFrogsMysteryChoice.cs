/*
 * Animates a mystery bonus choice revealing its outcome. Initialize puts the panel in its
 * unrevealed state, with the mystery title and description visible and the free-game count, boosts
 * and result titles hidden. SetMysteryChoice builds one DOTween sequence in which four one-second
 * sub-sequences run together. They spin the mystery parts out and spin the chosen free-game count
 * and boost in. A final callback then shows the result titles and reapplies the choice's active or
 * dimmed look.
 */
using UnityEngine;
using TMPro;

using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;


public class FiveFrogsMysteryChoice : FiveFrogsBonusChoice
{
    [SerializeField]
    private GameObject mysteryTitle;
    [SerializeField]
    private GameObject freeTimes;
    [SerializeField]
    private GameObject freeGameTitle;
    [SerializeField]
    private GameObject allWinWithTitle;
    [SerializeField]
    private GameObject substitutingTitle;
    [SerializeField]
    private GameObject mysteryDescription;
    [SerializeField]
    private GameObject boostsTitle;
    [SerializeField]
    private GameObject[] boostList;


    /// <summary>
    /// Rotations and colours are reset as well as visibility, because a previous reveal leaves the
    /// mystery parts rotated and faded to zero alpha.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        mysteryTitle.SetActive(true);
        mysteryTitle.transform.rotation = Quaternion.identity;
        mysteryTitle.GetComponent<Image>().color = new Color(255 / 255f, 255 / 255f, 255 / 255f, 255 / 255f);

        freeTimes.SetActive(false);
        freeTimes.transform.rotation = Quaternion.identity;

        freeGameTitle.SetActive(false);
        allWinWithTitle.SetActive(false);
        substitutingTitle.SetActive(false);

        mysteryDescription.SetActive(true);
        mysteryDescription.GetComponent<TextMeshProUGUI>().color = ActiveTextColor;
        mysteryDescription.transform.rotation = Quaternion.identity;

        boostsTitle.SetActive(false);
        boostsTitle.transform.rotation = Quaternion.identity;
        // Boost images start fully transparent so the reveal can fade the chosen one in.
        for (int i = 0; i < boostList.Length; i++)
        {
            boostList[i].SetActive(false);
            boostList[i].transform.GetComponent<Image>().color = new Color(255 / 255f, 255 / 255f, 255 / 255f, 0 / 255f);
        }
    }

    /// <summary>
    /// freeGameTimesIndex selects the count from FiveFrogsGame.FREE_GAMES_GROUP and boostsIndex
    /// selects the boostList entry to reveal. The returned sequence lets the caller chain or wait
    /// on the reveal.
    /// </summary>
    public Sequence SetMysteryChoice(int freeGameTimesIndex,int boostsIndex)
    {
        Sequence s = DOTween.Sequence();

        Sequence mysteryTitleSequence = DOTween.Sequence();
        mysteryTitleSequence.Append(mysteryTitle.transform.DORotate(new Vector3(0, 0, 1080), 1f, RotateMode.Fast).SetRelative());
        mysteryTitleSequence.Join(mysteryTitle.transform.GetComponent<Image>().DOFade(0, 1f));
        mysteryTitleSequence.AppendCallback(() =>
         {
             mysteryTitle.SetActive(false);

         });

        Sequence freeGameTimesSequence = DOTween.Sequence();
        freeGameTimesSequence.AppendCallback(() =>
         {
             freeTimes.transform.GetComponent<TextMeshProUGUI>().text = FiveFrogsGame.FREE_GAMES_GROUP[freeGameTimesIndex].ToString();
         });
        freeGameTimesSequence.AppendCallback(() =>
         {
             freeTimes.SetActive(true);
         });
        // The text starts transparent in ActiveTextColor so the tween below fades it in from
        // nothing.
        freeGameTimesSequence.AppendCallback(() =>
        {
            freeTimes.GetComponent<TextMeshProUGUI>().color = new Color(ActiveTextColor.r, ActiveTextColor.g, ActiveTextColor.b, 0);
        });
        freeGameTimesSequence.Append(freeTimes.transform.DORotate(new Vector3(0, 0, 1080), 1f, RotateMode.Fast).SetRelative());
        // A red channel above 0.9 on this Image means SetChoiceActive last painted it white
        // (active) rather than 0.78 grey. In that case the revealed count fades to full opacity;
        // otherwise it tweens to the half-alpha colour.
        if (gameObject.transform.GetComponent<Image>().color.r > 0.9f)
            freeGameTimesSequence.Join(freeTimes.transform.GetComponent<TextMeshProUGUI>().DOFade(1, 1f).SetEase(Ease.InQuart));
        else
            freeGameTimesSequence.Join(freeTimes.transform.GetComponent<TextMeshProUGUI>().DOColor(new Color(ActiveTextColor.r, ActiveTextColor.g, ActiveTextColor.b, 0.5f), 1f).SetEase(Ease.InQuart));

        Sequence mysteryDescriptionSequence = DOTween.Sequence();
        mysteryDescriptionSequence.Append(mysteryDescription.transform.DORotate(new Vector3(0, 0, 1080), 1f, RotateMode.Fast).SetRelative());
        mysteryDescriptionSequence.Join(mysteryDescription.transform.GetComponent<TextMeshProUGUI>().DOFade(0, 1f));
        mysteryDescriptionSequence.AppendCallback(() =>
         {
             mysteryDescription.SetActive(false);

         });

        Sequence boostsSequance = DOTween.Sequence();
        boostsSequance.AppendCallback(() =>
         {
             boostsTitle.SetActive(true);
         });
        boostsSequance.AppendCallback(() =>
         {
             boostList[boostsIndex].SetActive(true);
         });
        boostsSequance.Append(boostsTitle.transform.DORotate(new Vector3(0, 0, 1080), 1f, RotateMode.Fast).SetRelative());

        // This uses the same active test as above. The chosen boost fades to opaque white when the
        // choice is active, or to the 0.78 grey at half alpha that SetChoiceActive uses for dimmed
        // images.
        if (gameObject.transform.GetComponent<Image>().color.r > 0.9f)
            boostsSequance.Join(boostList[boostsIndex].transform.GetComponent<Image>().DOFade(1, 1f));
        else
            boostsSequance.Join(boostList[boostsIndex].transform.GetComponent<Image>().DOColor(new Color(0.78f, 0.78f, 0.78f, 0.5f), 1f));

        // Append followed by Join starts all four sub-sequences together, so the reveal takes one
        // second before the callback below.
        s.Append(mysteryTitleSequence);
        s.Join(freeGameTimesSequence);
        s.Join(mysteryDescriptionSequence);
        s.Join(boostsSequance);
        s.AppendCallback(() => {

            displayTitles();
        });
        return s;
    }

    /// <summary>
    /// SetChoiceActive only recolours active children. It is called again after the titles are
    /// switched on so they get the same active or dimmed look as the rest of the choice.
    /// </summary>
    private void displayTitles()
    {
        freeGameTitle.SetActive(true);
        allWinWithTitle.SetActive(true);
        substitutingTitle.SetActive(true);

        SetChoiceActive(gameObject.transform.GetComponent<Image>().color.r > 0.9f);
    }


}
