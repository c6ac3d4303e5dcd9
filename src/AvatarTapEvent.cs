/*
 * Concrete, serializable three-string UnityEvent, so the Inspector can show and wire it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class AvatarTapEvent : UnityEvent<string, string, string>
{
}
