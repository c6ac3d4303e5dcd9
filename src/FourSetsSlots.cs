/*
 * A Slots subclass that adds nothing beyond an empty public constructor.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;

public class FourSetsSlots : Slots
{
    public FourSetsSlots() { }
}
