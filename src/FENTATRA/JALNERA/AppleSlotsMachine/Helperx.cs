/*
 * Writes a fixed debug message to the Unity console.
 */
using LitJson;
using UnityEngine;

namespace FENTATRA.JALNERA.AppleSlotsMachine
{
    public      static class Helperx
    {
        public static void DebugOutput()
        {
            Debug.Log("Debug out");
        }
    }
}
