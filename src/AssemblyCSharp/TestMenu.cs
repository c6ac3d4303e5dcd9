/*
 * Draws two test buttons each GUI pass; each button finds every object tagged Zoom and tweens it
 * over two seconds, out to scale 0.007 at y -0.5, or back to scale 0.01 at y 0.
 */
using UnityEngine;
using BestHTTP;
using DG.Tweening;
using LitJson;

namespace AssemblyCSharp
{
	public class EmptyClass
	{
	}
}

public class TestData
{
	public static bool ThrowingException=false;
}
public class TestMenu:MonoBehaviour
{
	public TestMenu ()
	{
	}

	// Use this for initialization
	void Start ()
	{
	}

	void OnGUI() {
		if (Helper.TestButton(0, 0, "Zoom Out"))
		{
			GameObject[] systems = GameObject.FindGameObjectsWithTag("Zoom");
			foreach (var system in systems)
			{
				system.transform.DOScale(0.007f,2);
				system.transform.DOMoveY(-0.5f,2);
			}
		}
		if (Helper.TestButton(1, 0, "Zoom In"))
		{
			GameObject[] systems = GameObject.FindGameObjectsWithTag("Zoom");
			foreach (var system in systems)
			{
				system.transform.DOScale(0.01f,2);
				system.transform.DOMoveY(0,2);
			}
		}
	}
}
