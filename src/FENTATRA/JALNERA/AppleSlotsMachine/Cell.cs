/*
 * Drives one wheel cell's light and its optional shining effect. Show always turns the light on,
 * but turns it off only when the cell is not shining. Shine builds a tween sequence of show, wait,
 * optional hide, then wait. While enabled, the cell listens for the shared new_bet event and
 * resets itself whenever that event fires.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;

namespace FENTATRA.JALNERA.AppleSlotsMachine
{
    public class Cell : MonoBehaviour
    {
        public GameObject PrefabShinning;
        private string CellType;
        private string CellSymbol;
        [SerializeField]
        private GameObject Light;

        private bool _isShinning;

        public bool IsShinning
        {
            get
            {
                return _isShinning;
            }
            set
            {
                // Only a real change spawns or destroys the effect, so setting the same value
                // twice never creates a duplicate instance.
                if (_isShinning != value)
                {
                    _isShinning = value;
                    if (_isShinning)
                    {
                        CreateEffect();
                    }
                    else
                    {
                        DestroyEffect();
                    }
                }
            }
        }
        private GameObject effect;
        private void CreateEffect()
        {
            effect = Instantiate(PrefabShinning, transform.position, PrefabShinning.transform.rotation, transform);

            effect.transform.localPosition = new Vector3(effect.transform.localPosition.x, effect.transform.localPosition.y, -1);
            effect.transform.localScale = new Vector3(1.4f, 1f, 1.6f);
        }
        private void DestroyEffect()
        {
            if (effect != null)
            {
                Destroy(effect);
            }
        }

        public void InitCell(JsonData config)
        {
        }

        public void Show(bool on)
        {
            if (on)
            {
                Light.SetActive(true);
            }
            else if (!IsShinning)
            {
                Light.SetActive(false);
            }
        }

        /// <summary>
        /// The sequence lasts twice StepTime; with LastFlag true the light is left on after the
        /// sequence ends.
        /// </summary>
        public Sequence Shine(float StepTime, bool LastFlag)
        {
            Sequence seq = DOTween.Sequence();

            seq.AppendCallback(() => { Show(true); });
            seq.AppendInterval(StepTime);
            if (LastFlag != true)
            {
                seq.AppendCallback(() => { Show(false); });
            }
            else
            {

            }
            seq.AppendInterval(StepTime);
            return seq;
        }

        /// <summary>
        /// The backing field already starts false, so this assignment spawns nothing; Show(false)
        /// switches the light off.
        /// </summary>
        void Start()
        {
            Show(false);
            IsShinning = false;
        }

        void OnEnable()
        {
            LocalAppleSlotsData.onSet("new_bet").AddListener(RestoreStatus);
        }
        void OnDisable()
        {
            LocalAppleSlotsData.onSet("new_bet").RemoveListener(RestoreStatus);
        }
        /// <summary>
        /// Clearing IsShinning first lets the following Show(false) turn the light off; in the
        /// other order, Show would leave a shining cell lit.
        /// </summary>
        public  void RestoreStatus()
        {
            IsShinning = false;
            Show(false);
        }

        void Update()
        {

        }
    }
}
