/*
 * A reel symbol component that records its first row and row length, slides down whole cells as a
 * tween, and builds DOTween sequences for winning, scatter, collect and tagged effects. Initialize
 * must run before Drop, since the cell height and step time it stores size each drop. Each frame
 * Update checks whether the object has fallen far below view and returns it to its pool.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Each cell in the reel will be occupied with one or multiple symbols.
/// </summary>

public class Symbol : MonoBehaviour
{
    /// <summary>
    /// Rows covered; FirstRowOfNextSymbol adds it to FirstRow, so FirstRow 2 with length 3 gives 5.
    /// </summary>
    public int length = 1;
    public string name;
    public float collectEffectDuration = 2;
    public int FirstCol = 999;
    public string EffectTag;
    public GameObject floatingBg;
    public GameObject collectEffect;

    int stepsToDrop;

    int firstRow;

    public int StepsToDrop
    {
        get
        {
            return stepsToDrop;
        }

        set
        {
            stepsToDrop = value;
        }
    }

    public int FirstRow
    {
        get
        {
            return firstRow;
        }

        set
        {
            firstRow = value;
        }
    }

    public int FirstRowOfNextSymbol
    {
        get
        {
            return FirstRow + length;
        }
    }

    /// <summary>
    /// Joins the Render tween of each SymbolEffect whose Tags holds the tag, so they play together;
    /// no match gives an empty sequence. The shared id lets DOTween address all rendering sequences
    /// at once.
    /// </summary>
    public Sequence RenderEffect(string tag)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.SetId("symbol_rendering");
        foreach (SymbolEffect renderer in renderers)
        {
            if (renderer.Tags.Contains(tag))
            {
                sequence.Join(renderer.Render());
            }
        }
        return sequence;
    }

    /// <summary>
    /// Destroys only this component; the GameObject stays.
    /// </summary>
    public void Destroy()
    {
        Destroy(this);
    }

    /// <summary>
    /// don't know why sometimes reel stop throw symbol off-screen
    /// </summary>
    void RemoveTheOffScreen()
    {
        if (gameObject.activeSelf)
        {
            // World y below -100 counts as off screen; with a pool the symbol goes back through
            // RetakeSymbol, otherwise the whole GameObject is destroyed.
            if (gameObject.transform.position.y < -100)
            {
                if (symbolPool == null)
                {
                    Debug.LogError("active off screen, with sp null");
                    Destroy(gameObject);
                }
                else
                {
                    symbolPool.RetakeSymbol(this);
                }
            }
        }
        else
        {
            Debug.LogError("inactive off screen");
        }
    }

    void Update()
    {
        RemoveTheOffScreen();
    }


    Tween dropTween;
    float cellHeight;
    float stepTime;
    SymbolPool symbolPool;
    SymbolEffect[] renderers;
    /// <summary>
    /// Each loop grows to 1.5 and back to 1 over 0.5 s each, so 999 loops last about 999 s;
    /// completion restores the scale captured here.
    /// </summary>
    public Sequence RenderScatter(int times = 999)
    {
        Sequence sequence = DOTween.Sequence();
        Vector3 scaleBackup = transform.localScale;
        sequence.SetId("symbol_rendering");
        sequence.Append(gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f));
        sequence.Append(gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f));
        sequence.SetLoops(times);

        sequence.OnComplete(() =>
        {
            gameObject.transform.localScale = scaleBackup;
        });

        return sequence;
    }

    /// <summary>
    /// Each loop hides for 0.5 s then shows for 0.5 s; completion leaves the object active.
    /// </summary>
    public Sequence RenderWinning(int times = 999)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.SetId("symbol_rendering");
        sequence.AppendCallback(() =>
        {
            gameObject.SetActive(false);
        });

        sequence.AppendInterval(0.5f);
        sequence.AppendCallback(() =>
        {
            gameObject.SetActive(true);
        });
        sequence.AppendInterval(0.5f);
        sequence.SetLoops(times);

        sequence.OnComplete(() =>
        {
            gameObject.SetActive(true);
        });


        return sequence;
    }

    /// <summary>
    /// Shows collectEffect for collectEffectDuration seconds, then hides it; without one both steps
    /// do nothing.
    /// </summary>
    public Sequence RenderCollect()
    {
        Sequence seq = DOTween.Sequence();

        seq.AppendCallback(() =>
        {
            SetCollectEffectActive(true);
        });

        seq.AppendInterval(collectEffectDuration);

        seq.AppendCallback(() =>
        {
            SetCollectEffectActive(false);
        });

        return seq;
    }



    /// <summary>
    /// Uses the stored count without clearing it; zero or negative does nothing.
    /// </summary>
    public void Drop()
    {
        if (stepsToDrop > 0)
        {
            Drop(stepsToDrop);
        }
    }


    /// <summary>
    /// SymbolEffects are gathered once here, so ones added later are never rendered.
    /// </summary>
    void Awake()
    {
        StepsToDrop = 0;
        renderers = GetComponents<SymbolEffect>();
        SetFloatingBgActive(false);
    }

    public void SetFloatingBgActive(bool active)
    {
        if (floatingBg != null)
        {
            floatingBg.SetActive(active);
        }
    }

    public void Initialize(float cellHeight, float stepTime, SymbolPool pool)
    {
        this.cellHeight = cellHeight;
        this.stepTime = stepTime;
        this.symbolPool = pool;
    }

    public string ToString()
    {
        return name;
    }

    void SetCollectEffectActive(bool active)
    {
        if (collectEffect != null)
        {
            collectEffect.SetActive(active);
        }
    }

    /// <summary>
    /// Moves relative to the current position at 2 stepTime per cell: cellHeight 100, stepTime 0.1,
    /// n 3 move -300 over 0.6 s. While a drop runs, calls return null and are ignored until
    /// completion clears dropTween.
    /// </summary>
    public Tween Drop(int n)
    {
        if (dropTween == null)
        {
            float destination = -cellHeight * n;
            float duration = stepTime * 2 * n;

            dropTween = transform.DOMoveY(destination, duration).SetRelative().OnComplete(() =>
            {
                dropTween = null;
            });

            return dropTween;
        }
        else
        {
            return null;
        }
    }
}
