// Stand-in for the Simple Waypoint System asset's splineMove: StartMove moves the object along its path at speed (CropChooseController).
using UnityEngine;

namespace SWS
{
	public class splineMove : MonoBehaviour
	{
		public PathManager pathContainer;
		// Units per second.
		public float speed = 5;

		int _next = -1;

		// Starts at the first waypoint and goes through the others in order (straight legs).
		public void StartMove()
		{
			transform.position = pathContainer.waypoints[0].position;
			_next = 1;
		}

		void Update()
		{
			if (_next < 0) {
				return;
			}
			float step = speed * Time.deltaTime;
			while (_next < pathContainer.waypoints.Length && step > 0) {
				Vector3 target = pathContainer.waypoints[_next].position;
				Vector3 d = target - transform.position;
				float dist = (float)System.Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
				if (dist <= step) {
					transform.position = target;
					step -= dist;
					_next++;
				} else {
					transform.position = transform.position + d * (step / dist);
					step = 0;
				}
			}
			if (_next >= pathContainer.waypoints.Length) {
				_next = -1;
			}
		}
	}
}
