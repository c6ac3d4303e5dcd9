using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one builder of the game's popups: an object named after its window class with a Canvas
/// layered by LayerSorter while open, "Title" and "Message" texts, and buttons named by their label
/// that run their action and close the window.
/// </summary>
public class PopupWindow : MonoBehaviour
{
	Canvas _canvas;
	Action _onClose;

	public static PopupWindow Open(string name, string title, string message, Action onClose = null)
	{
		GameObject go = new GameObject(name);
		PopupWindow window = go.AddComponent<PopupWindow>();
		window._canvas = go.AddComponent<Canvas>();
		window._onClose = onClose;
		AddText(go, "Title", title);
		AddText(go, "Message", message);
		LayerSorter.Push(window._canvas);
		return window;
	}

	static void AddText(GameObject parent, string name, string text)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.AddComponent<Text>().text = text;
	}

	public PopupWindow AddButton(string label, Action action)
	{
		GameObject go = new GameObject(label);
		go.transform.SetParent(transform, false);
		AddText(go, "Text", label);
		go.AddComponent<Button>().onClick.AddListener(() => {
			Close();
			if (action != null) {
				action();
			}
		});
		return this;
	}

	public void Close()
	{
		Destroy(gameObject);
	}

	// Runs however the window goes (its button, Close, a scene load), so every Push gets its Pop.
	void OnDestroy()
	{
		LayerSorter.Pop(_canvas);
		if (_onClose != null) {
			_onClose();
		}
	}
}
