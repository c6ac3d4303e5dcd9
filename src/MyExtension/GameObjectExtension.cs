using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MyExtension {
	public static class GameObjectExtension {
		// Adds action to the onClick of the Button at path under root.
		public static void SetButton(this GameObject root, string path, UnityAction action) {
			root.GetButton(path).onClick.AddListener(action);
		}

		public static Button GetButton(this GameObject root, string path) {
			return root.transform.Find(path).GetComponent<Button>();
		}

		// Shows the avatar on the Image at path; a click on it names the user.
		public static void SetAvatarButton(this GameObject root, string path, string avatar, string userId) {
			UserAvatar.Set(root.transform.Find(path).GetComponent<Image>(), avatar);
			root.GetButton(path).onClick.AddListener(() => Debug.Log("avatar of user " + userId));
		}
	}
}
