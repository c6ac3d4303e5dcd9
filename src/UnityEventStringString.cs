/*
 * Concrete, serializable UnityEvent with two strings, so the Inspector can wire listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventStringString : UnityEvent<string, string>
{
}
