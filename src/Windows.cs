/*
 * Thin entry points over PopupWindow: each Show opens a window under its own object name with a
 * title and message, then adds buttons, and every button closes its window before running its
 * action. Only BusyIndicator keeps state: one static window that outlives scene loads until Hide.
 */
using System;
using System.Collections.Generic;

public static class DialogBox
{
	public static void Show(string title, string description, string buttonLabel, Action onButton, Action onClose)
	{
		PopupWindow.Open("DialogBox", title, description, onClose).AddButton(buttonLabel, onButton);
	}

	/// <summary>
	/// One button per label; button i runs buttonActions[i].
	/// </summary>
	public static void Show(string title, string description, List<string> buttonLabels, List<Action> buttonActions, Action onClose)
	{
		PopupWindow window = PopupWindow.Open("DialogBox", title, description, onClose);
		// The labels set the count: buttonActions needs at least as many entries as buttonLabels
		// or the index throws, extra actions go unused, and a null action gives a button that only
		// closes.
		for (int i = 0; i < buttonLabels.Count; i++) {
			window.AddButton(buttonLabels[i], buttonActions[i]);
		}
	}
}

public static class MyMessageBox
{
	public static void Show(string message, string title, Action<string> onResult = null)
	{
		PopupWindow.Open("MyMessageBox", title, message).AddButton("OK", () => {
			if (onResult != null) {
				onResult("OK");
			}
		});
	}
}

/// <summary>
/// One spinner at a time; it stays over scene loads until Hide.
/// </summary>
public static class BusyIndicator
{
	static PopupWindow _window;

	// Every caller passes false; the flag changes nothing here.
	public static void Show(bool arg)
	{
		// A spinner destroyed some other way compares equal to null under Unity's rules, so the
		// next Show opens a new one.
		if (_window == null) {
			_window = PopupWindow.Open("BusyIndicator", string.Empty, "Loading...");
			UnityEngine.Object.DontDestroyOnLoad(_window.gameObject);
		}
	}

	public static void Hide()
	{
		if (_window != null) {
			_window.Close();
		}
		_window = null;
	}
}

public static class LastWinWindow
{
	public static void Show(string text)
	{
		PopupWindow.Open("LastWinWindow", "Last Win", text).AddButton("OK", null);
	}
}

public static class UserPasswordEditor
{
	public static void Show()
	{
		PopupWindow.Open("UserPasswordEditor", "Bind Password", "Set a password for this account.")
			.AddButton("Cancel", null).AddButton("OK", null);
	}
}

public static class UserPassword
{
	public static void Show()
	{
		PopupWindow.Open("UserPassword", "Password", "Enter the password of this account.")
			.AddButton("Cancel", null).AddButton("OK", null);
	}
}
