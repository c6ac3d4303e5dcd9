using UnityEngine;

/// <summary>
/// Places the reels of the Slots on the same object when it starts: reel i at reel0X + i *
/// reelWidth on reelY, the spacing taken from where the first two reels stand.
/// </summary>
public class SlotsLayout : MonoBehaviour {
	protected Slots slots;
	protected float reel0X;
	protected float reelWidth;
	protected float reelY;

	void Start() {
		slots = GetComponent<Slots>();
		SetupPosition();
	}

	protected virtual void SetupPosition() {
		Reel[] reels = slots.reels;
		reel0X = reels[0].transform.position.x;
		reelY = reels[0].transform.position.y;
		reelWidth = reels.Length > 1 ? reels[1].transform.position.x - reel0X : 0;
		for (int i = 0; i < reels.Length; i++) {
			reels[i].transform.position = new Vector3(reel0X + i * reelWidth, reelY, 0);
		}
	}
}
