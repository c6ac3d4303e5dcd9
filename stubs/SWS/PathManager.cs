// Stand-in for the Simple Waypoint System asset's PathManager: a path given by its waypoints (CropChooseController).
using UnityEngine;

namespace SWS
{
	public class PathManager : MonoBehaviour
	{
		public Transform[] waypoints;
	}
}
