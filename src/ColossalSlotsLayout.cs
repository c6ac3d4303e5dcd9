/*
 * Lays out two rows of five reels, spacing each row evenly by the gap between that row's first two
 * reels.
 */
using UnityEngine;

public class ColossalSlotsLayout : SlotsLayout
{
  protected override void SetupPosition()
  {
    // Reels 0–1 and 5–6 set the spacing, so the list needs at least ten reels. For example, x0=0
    // and dx=1.5 put reel 4 at x=6, with z set to 0.
    var dx = slots.reels[1].transform.position.x - slots.reels[0].transform.position.x;
    var x0 = slots.reels[0].transform.position.x;
    var y0 = slots.reels[0].transform.position.y;
    for (var i = 1; i < 5; i++)
    {
      slots.reels[i].transform.position = new Vector3(x0 + i * dx, y0);
    }

    var dx_2 = slots.reels[6].transform.position.x - slots.reels[5].transform.position.x;
    var x0_2 = slots.reels[5].transform.position.x;
    var y0_2 = slots.reels[5].transform.position.y;
    for (var i = 1; i < 5; i++)
    {
      slots.reels[5+i].transform.position = new Vector3(x0_2 + i * dx_2, y0_2);
    }
  }
}
