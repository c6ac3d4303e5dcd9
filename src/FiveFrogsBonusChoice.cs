/*
 * Greys out or restores a bonus-choice button. SetChoiceActive toggles the Button's
 * interactability and recolours the child images and texts, and Start applies the active look
 * through the overridable Initialize.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
public class FiveFrogsBonusChoice : MonoBehaviour
{

    public Color ActiveTextColor;


    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    public virtual void Initialize()
    {

        SetChoiceActive(true);

    }

    public virtual void SetChoiceActive(bool status)
    {
        gameObject.transform.GetComponent<Button>().interactable = status;

        // GetComponentsInChildren includes this object's own Image and skips inactive children, so
        // objects enabled later keep their old colour until this runs again.
        Image[] images = base.GetComponentsInChildren<Image>();
        foreach (var item in images)
        {
            if (status)
                item.color = new Color(255 / 255f, 255 / 255f, 255 / 255f, 255 / 255f);
            else
                item.color = new Color(0.78f, 0.78f, 0.78f, 0.5f);
        }

        TextMeshProUGUI[] texts = base.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (var item in texts)
        {
            // Dimmed text keeps the hue of ActiveTextColor scaled by 0.78 at half alpha. For
            // example, white becomes (0.78, 0.78, 0.78, 0.5).
            if (status)
                item.color =ActiveTextColor;
            else
                item.color = new Color(ActiveTextColor.r * 0.78f, ActiveTextColor.g* 0.78f, ActiveTextColor.b* 0.78f, 0.5f);
        }
    }

}
