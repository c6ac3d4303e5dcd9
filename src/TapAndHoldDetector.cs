using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Raises OnLongHold once when a press lasts holdTime; a shorter press raises nothing.
/// </summary>
public class TapAndHoldDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public UnityEvent OnLongHold = new UnityEvent();
	[SerializeField] float holdTime = 1f;

	bool pressed;
	float downTime;

	public void OnPointerDown(PointerEventData eventData)
	{
		pressed = true;
		downTime = Time.time;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		pressed = false;
	}

	void OnDisable()
	{
		pressed = false;
	}

	void Update()
	{
		if (pressed && Time.time - downTime >= holdTime) {
			pressed = false;
			OnLongHold.Invoke();
		}
	}
}
