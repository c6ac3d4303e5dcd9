/*
 * Fires a free-spin or normal-spin audio event on start, depending on whether free spins remain.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class GameSoundEvent : MonoBehaviour {

	void Start () {
	
		if (LocalData.freeSpins > 0) {
			MasterAudio.FireCustomEvent ("free_spin", Vector3.zero);
		} 
		else {
			MasterAudio.FireCustomEvent ("normal_spin", Vector3.zero);
		}
	}
}
