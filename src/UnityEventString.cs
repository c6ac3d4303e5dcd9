/*
 * Concrete, serializable UnityEvent with one string, so the Inspector can wire listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventString : UnityEvent<string>
{
}
