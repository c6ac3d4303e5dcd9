using System;
using UnityEngine;

/// <summary>
/// A named particle effect of a CellEffect ("frame", "replace", ...).
/// </summary>
[Serializable]
public class ParticleEffect {
	public string name;
	public ParticleSystem effect;
}
