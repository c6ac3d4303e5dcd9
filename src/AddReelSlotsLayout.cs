/*
 * Lays out the slot reels as the base layout does, then adds each extra reel to the left of reel
 * 0.
 */
using UnityEngine;

public class AddReelSlotsLayout : SlotsLayout
{

    public AddReelSlotsLayout() : base(){
    }

    protected override void SetupPosition () {
        base.SetupPosition();
        // Extra reel i sits (i + 1) reel widths left of reel 0, so reel 0 sits one width left.
        for (int i = 0; i < slots.extraReels.Length; i++) {
            slots.extraReels[i].transform.position = new Vector3(
                reel0X - (i + 1) * reelWidth,
                reelY,
                0
                );     
        }
    }
}
