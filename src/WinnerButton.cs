/*
 * Shows one winner slot: a bet label, a name label and an avatar button filled from a JSON winner
 * entry, or an empty slot when the entry has no user_id.
 */
using UnityEngine;
using LitJson;
using MyExtension;

using UnityEngine.UI;
using UnityEngine.Events;


public class WinnerButton : MonoBehaviour
{
	private Text _betlLabel;
	private Text _nameLabel;
	private GameObject _profilebg;
	private GameObject _avatar;
	void Awake()
	{
		// Expects child objects named Bet, UserName, avatar and avatar/profilebg, and must run
		// before renderStatus or renderReset.
		_betlLabel = this.transform.FindChild("Bet").gameObject.GetComponent<Text>();
		_betlLabel.text = string.Empty;
		_nameLabel = this.transform.FindChild("UserName").gameObject.GetComponent<Text>();
		_nameLabel.text = string.Empty;
		_avatar = this.transform.FindChild("avatar").gameObject;
		_avatar.SetActive(false);
		_profilebg  = this.transform.FindChild("avatar/profilebg").gameObject;
		
	}
	public void renderReset()
	{
		_betlLabel.text = string.Empty;
		_nameLabel.text = string.Empty; 
		_avatar.SetActive(false);
	}
	public void renderStatus (JsonData data){
		if (data["user_id"] == null)
		{
			// An empty slot clears only the bet; the name label keeps whatever it last showed.
			_avatar.SetActive(false);
			_betlLabel.text = string.Empty;
		}
		else
		{ 
			this._avatar.SetActive(true);
			// Clears click handlers left from an earlier render before the avatar button is set up
			// again.
			gameObject.GetButton("avatar").onClick.RemoveAllListeners();
			gameObject.SetAvatarButton("avatar", data["avatar"].ToString(), data["user_id"].ToString());
			
			this._betlLabel.text = data["bet"].ToLong().ToShortNumber();
			this._nameLabel.text = data["user_name"].ToString();
			this._profilebg.GetComponent<Image>().sprite = Resources.Load<Sprite>("avatarframe");
		}
	}
}
