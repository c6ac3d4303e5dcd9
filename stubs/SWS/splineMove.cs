// Stand-in for the Simple Waypoint System asset's splineMove: StartMove moves the object along its path at speed (CropChooseController).
using UnityEngine;

namespace SWS
{
	public enum TimeValue { time, speed }

	public class splineMove : MonoBehaviour
	{
		public PathManager pathContainer;
		// speed: units per second; time: the whole path in "speed" seconds (CropChooseController sets it so).
		public TimeValue timeValue = TimeValue.speed;
		public float speed = 5;

		int _next = -1;

		// Starts at the first waypoint and goes through the others in order, in straight legs.
		public void StartMove()
		{
			transform.position = pathContainer.waypoints[0].position;
			_next = 1;
		}

		static float Distance(Vector3 a, Vector3 b)
		{
			Vector3 d = b - a;
			return (float)System.Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}

		void Update()
		{
			if (_next < 0) {
				return;
			}
			Transform[] points = pathContainer.waypoints;
			float perSecond = speed;
			if (timeValue == TimeValue.time) {
				float length = 0;
				for (int i = 1; i < points.Length; i++) {
					length += Distance(points[i - 1].position, points[i].position);
				}
				perSecond = speed > 0 ? length / speed : float.MaxValue;
			}
			float step = perSecond * Time.deltaTime;
			while (_next < points.Length && step > 0) {
				float dist = Distance(transform.position, points[_next].position);
				if (dist <= step) {
					transform.position = points[_next].position;
					step -= dist;
					_next++;
				} else {
					transform.position = transform.position + (points[_next].position - transform.position) * (step / dist);
					step = 0;
				}
			}
			if (_next >= points.Length) {
				_next = -1;
			}
		}
	}
}
