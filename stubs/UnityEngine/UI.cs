// Stand-in for Unity's engine (UnityEngine.UI and UnityEngine.EventSystems), written from the callers in src/, not from Unity's source.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour, IPointerClickHandler
	{
		public UnityEvent onClick { get; set; } = new UnityEvent();
		public bool interactable { get; set; } = true;

		// A click reaches onClick only when the button is active and interactable.
		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && gameObject.activeInHierarchy) onClick.Invoke();
		}
	}

	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class Image : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	public class Scrollbar : MonoBehaviour
	{
		public float value { get; set; }
	}

	public class LayoutElement : MonoBehaviour
	{
		public float preferredHeight { get; set; } = -1;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}
