using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A press released before holdDelay is a normal click; a press held longer raises OnFastClick
/// at once and then every repeatInterval until it is released.
/// </summary>
public class FastClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public UnityEvent OnFastClick = new UnityEvent();
	public UnityEvent OnNomalClick = new UnityEvent();
	[SerializeField] float holdDelay = 0.5f;
	[SerializeField] float repeatInterval = 0.1f;

	bool pressed;
	bool fast;
	float nextTime;

	public void OnPointerDown(PointerEventData eventData)
	{
		pressed = true;
		fast = false;
		nextTime = Time.time + holdDelay;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (pressed && !fast) {
			OnNomalClick.Invoke();
		}
		pressed = false;
	}

	void OnDisable()
	{
		pressed = false;
	}

	void Update()
	{
		if (pressed && Time.time >= nextTime) {
			fast = true;
			nextTime = Time.time + repeatInterval;
			OnFastClick.Invoke();
		}
	}
}
