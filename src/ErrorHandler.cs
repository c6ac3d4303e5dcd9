/*
 * Turns an error kind and a JSON payload holding a title, a description and, for some kinds, extra
 * fields into a dialog box. Show picks the dialog from the kind string, and any kind it does not
 * know falls back to the plain notice. The retry dialog calls the shared Retry action, so callers
 * set Retry before a RETRY error is shown. ToJonsData builds a payload with only a title and
 * description for errors raised locally.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using MyExtension;

public static class ErrorHandler {
    public static System.Action Retry;
    /// <summary>
    /// Serializes the map to a JSON string and parses it back to get a JsonData object; for example
    /// ("Oops", "Lost") yields an object whose "title" is "Oops".
    /// </summary>
    public static LitJson.JsonData ToJonsData(string title, string description)
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        map["title"] = title;
        map["description"] = description;

        string jsonString = LitJson.JsonMapper.ToJson(map);
        return JsonMapper.ToObject(jsonString);
    }

    public static void Show(string error, LitJson.JsonData errorData)
    {
        // The comparison is case-sensitive, so "notify" lands in the final else; error must not be
        // null.
        if (error.Equals ("NOTIFY")) {
            ShowNotify (errorData);
		} else if (error.Equals ("RETRY")) {
			ShowRetry(errorData);
		} else if (error.Equals ("REDIRECT")) {
			ShowRedirect(errorData);
		} else if (error.Equals ("RELOAD")) {
			ShowReload(errorData);
		} else 
        {
			ShowNotify(errorData);
		}
    }
    private static void ShowNotify(LitJson.JsonData errorData)
    {
		// Only this dialog fills in defaults for missing keys; the other dialogs index title and
		// description directly.
		string title = errorData.ContainsKey("title") ? errorData ["title"].ToString () : "Error";
		string description = errorData.ContainsKey ("description") ? errorData ["description"].ToString () : "...";
        DialogBox.Show(title, description, I2.Loc.ScriptLocalization.Get("ok"), null, null);
    }
    private static void ShowRetry(LitJson.JsonData data)
    {
        string title = data["title"].ToString();
        string description = data["description"].ToString();

        List<string> labels = new List<string>()
        {
            I2.Loc.ScriptLocalization.Get("cancel"),
            I2.Loc.ScriptLocalization.Get("retry") 
        };
        // Listed in the same order as labels: cancel first, retry second.
        List<System.Action> actions = new List<System.Action>()
        {
            new System.Action(() => { /*  do nothing */ }),
            new System.Action(() => { Retry.Invoke(); })
        };

        DialogBox.Show(title, description, labels, actions, null);
    }
	private static void ShowRedirect(LitJson.JsonData data)
	{
		string title = data ["title"].ToString ();
		string description = data ["description"].ToString ();

		string url = data ["url"].ToString ();
		string label = data ["label"].ToString ();
		bool force = data ["force"].ToBool();

		List<string> labels = new List<string> ();
		List<System.Action> actions = new List<System.Action> ();

		// When force is true no cancel entry is added, so the link label is the only choice
		// offered.
		if (!force) {
			labels.Add (I2.Loc.ScriptLocalization.Get ("cancel"));
			actions.Add (new System.Action(() => {  }));
		}

		labels.Add (label);
		actions.Add(new System.Action(() => { 
			Application.OpenURL(url);
		}));

		DialogBox.Show(title, description, labels, actions, null);
	}
	// The account is let go and the active scene loaded again, so the scene's own start logs in again.
	private static void ShowReload(LitJson.JsonData errorData)
	{
		string title = errorData ["title"].ToString ();
		string description = errorData ["description"].ToString ();
		DialogBox.Show(title, description, I2.Loc.ScriptLocalization.Get("ok"), () => {
			SingletonRecordData<AccountRecord>.Clear();
			UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}, null);
	}
}
