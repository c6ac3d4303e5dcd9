/*
 * Runs a pick-one crop menu. It hooks each crop's selection event, forwards the chosen name
 * through OnCropSelectOk, and shows or hides all crops and their arrows together. SetVegetable
 * pulses the matching crop's button and disables the buttons of the other crops. It then queues a
 * sequence that reshapes a three-waypoint path from that crop's position and starts the crop's
 * splineMove. After a wait based on the path's horizontal span, the parent bet control gets the
 * crop kind with count zero, and the crops are hidden.
 */
using UnityEngine;
using System;
using SWS;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine.UI;

public class CropChooseController : MonoBehaviour
{
    public GameObject[] _crops;
    public PathManager _PathtoBet;
    public GameObject _cropguide;
    /// <summary>
    /// Must have a subscriber before any crop is picked, because OnCropSelect invokes it without a
    /// null check.
    /// </summary>
    public Action<string> OnCropSelectOk;

    /// <summary>
    /// Set by RenderChooseGuide and cleared in flyToBet once the crops are hidden, so a later
    /// RenderChooseGuide(true) shows them again.
    /// </summary>
    private bool _isShowChoosenCrop = false;

    void Awake()
    {
        // Every entry in _crops needs a CropChoosen component, and OnDestroy removes the same
        // handler.
        foreach(GameObject crop in _crops)
        {
            crop.GetComponent<CropChoosen>().OnCropSelected += OnCropSelect;
        }
    }

    void OnDestroy()
    {
        foreach(GameObject crop in _crops)
        {
            crop.GetComponent<CropChoosen>().OnCropSelected -= OnCropSelect;
        }
    }

    public void RenderChooseGuide(bool isRender)
    {
        // A request matching the current state does nothing, so arrows and crops are not
        // re-rendered.
        if(_isShowChoosenCrop != isRender)
        {
            renderChoosenCrops(isRender);
            renderArrows(isRender);
            _isShowChoosenCrop = isRender;
        }
    }

    public void OnCropSelect(string crop)
    {
        OnCropSelectOk(crop);
    }
    /// <summary>
    /// Crops are matched by exact GameObject name. If no name matches, every button is disabled,
    /// nothing flies, and the arrows still hide.
    /// </summary>
    public void SetVegetable(string vegatable)
    {
        foreach (GameObject crop in _crops)
        {
            if(crop.name == vegatable)
            {
                MasterAudio.PlaySound("button_clicked");
                CropChoosen cropChoosen = crop.GetComponent<CropChoosen>();
                cropChoosen.btnChoose.gameObject.transform.DOScale(1.2f * Vector3.one, 0.5f);

                // The tween sequence only queues the flight; it starts on a later tween update, and
                // the scale-back below waits for the scale-up to end.
                twChooseCrop(vegatable);

                cropChoosen.btnChoose.gameObject.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.5f);
            }
            else
            {
                Debug.LogWarning("vegatable: " + vegatable);
                Debug.LogWarning("crop.name: " + crop.name);

                Button btn = crop.GetComponentInChildren<Button>();
                if(btn != null)
                {
                    btn.interactable = false;
                }
                
            }
        }

        renderArrows(false);
    }

    private Sequence twChooseCrop(string vegatable)
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() => {

            flyToBet(vegatable);
            
        });

        return seq;
    }

    private void flyToBet(string vegatable)
    {
        foreach(GameObject crop in _crops)
        {
            if(crop.name == vegatable)
            {
                splineMove flycrop = crop.GetComponentInChildren<splineMove>();
                Vector3 newPos = crop.gameObject.transform.position;
                newPos.y = 0;
                Vector3 pos2 = _PathtoBet.waypoints[2].transform.localPosition;
                Vector3 pos1 = Vector3.one;

                pos1.x = pos2.x + (newPos.x - pos2.x) / 2;

                _PathtoBet.waypoints[0].transform.localPosition = newPos;
                _PathtoBet.waypoints[1].transform.localPosition = pos1 ;

                // For example, world x values of 10 and 2 give 2. That value sets the spline speed
                // and is also the wait before the bet callback.
                float duration = (_PathtoBet.waypoints[0].transform.position.x - _PathtoBet.waypoints[2].transform.position.x) * 0.25f;
                flycrop.speed = duration;

                Sequence seq = DOTween.Sequence();
                seq.AppendCallback(() => {

                    flycrop.StartMove();
                    MasterAudio.PlaySound("crop_fly");

                });

                seq.AppendInterval(duration);

                seq.AppendCallback(() => {

                    // The lookup searches this object and its parents at completion time. The
                    // count restarts at 0 for the new kind.
                    BetVegatableControl betVegatableControl = GetComponentInParent<BetVegatableControl>();
                    betVegatableControl.SetBetVegatableKind(vegatable);
                    betVegatableControl.SetBetVegatableNum(0);

                    renderChoosenCrops(false);
                    _isShowChoosenCrop = false;

                });
            }
        }
    }

    private void renderChoosenCrops(bool isRender)
    {
        foreach (GameObject crop in _crops)
        {
            if(isRender)
            {
                crop.GetComponent<CropChoosen>().RenderChooseCrop();
            }
            else
            {
                // Hiding deactivates the crops directly, while showing is left to
                // CropChoosen.RenderChooseCrop.
                crop.SetActive(false);
            }
        }
        
    }

    private void renderArrows(bool on)
    {
        foreach (GameObject crop in _crops)
        {
            if(on)
            {
                crop.GetComponent<CropChoosen>().RenderArrow(true);
            }
            else
            {
                crop.GetComponent<CropChoosen>().RenderArrow(false);
            }
        }
    }
}
