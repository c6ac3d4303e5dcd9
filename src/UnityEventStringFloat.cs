/*
 * Concrete, serializable UnityEvent with a string and a float, for Inspector wiring.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventStringFloat : UnityEvent<string, float>
{
}
