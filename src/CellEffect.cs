/*
 * Plays a named particle effect for a set time, wrapped in a DOTween sequence tagged
 * "symbol_rendering".
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class CellEffect : MonoBehaviour
{
  ParticleSystem frameEffect;
  ParticleSystem fireEffect;

  public List<ParticleEffect> effects;

  private ParticleSystem effect;
  /// <summary>
  /// Returns a sequence that starts the first effect whose name matches, waits duration seconds,
  /// and stops the effect on completion. It returns null when no name matches.
  /// </summary>
  public Sequence Render(string name, float duration = 99999f){
    foreach(ParticleEffect particleEffect in effects){
      if (particleEffect.name.Equals(name)){
        var actions = DOTween.Sequence();
        actions.SetId("symbol_rendering");
        actions.AppendCallback(delegate{
          particleEffect.effect.Play();
        });
        actions.AppendInterval(duration);
        actions.OnComplete(delegate{
          particleEffect.effect.Stop();
        });
        return actions;
      }
    }

    return null;
  }
}
