/*
 * Animates an add-reel slot variant: each respin spins that round's extra reel, fires the
 * "new_reel" audio event and slides the board right by one reel width, and the finish slides the
 * board back to where Start found it. The caller's sequence plays only after the extra reel stops
 * on its "add_reel" result.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;

public class AddReelSlots : Slots
{
  public Transform board;
  private float originX;
  public float reelWidth = 1.3f;
  public float stepTime = 0.5f;

  void Start(){
    originX = board.position.x;
  }

  protected override void RenderRoundWinSymbols(Sequence actions, int round){
    JsonData roundData = spinData["rounds"][round];

    actions.AppendCallback(delegate{
      RenderWinningSymbols(roundData["win_symbols"]);
    });
    actions.AppendInterval(2f);
  }

  protected override Sequence RenderRespin(int round){
    var actions = DOTween.Sequence();
    actions.AppendCallback(delegate{
      extraReels[round].Spin();
    });
    actions.AppendCallback(() => {
      DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("new_reel", Vector3.zero);
    });
    // SetRelative makes this an offset, so each respin adds another reelWidth to the board's
    // current x.
    actions.Append(
      board.DOMoveX(reelWidth, stepTime)
        .SetRelative()
    );
    return actions;
  }

  protected override void RenderRespinResult(int round, Sequence actions)
  {
    var respin = spinData["rounds"][round]["add_reel"];
    extraReels[round].SetResult(respin);
    extraReels[round].Stop();
    extraReels[round].OnceSpinFinished(() => {
      actions.Play();
    });
  }

  protected override Sequence RenderSpinFinish(){
    var actions = DOTween.Sequence();
    actions.AppendInterval(0.3f);
    // The board returns home in n_of_rounds × stepTime, so 3 rounds take 1.5 s.
    actions.Append(
      board.DOMoveX(originX, n_of_rounds * stepTime)
    );
    return actions;
  }

}
