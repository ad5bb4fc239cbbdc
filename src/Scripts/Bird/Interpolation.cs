using UnityEngine;

namespace game {
	// Moves a point along the Bezier curve of the given points, its speed going from the first given to the last.
	public class Interpolation : MonoBehaviour {
		private Vector3[] _points;
		private float[] _speeds;
		private float _t;

		public bool IsActive { get; private set; }
		public Vector3 CurrentPosition { get; private set; }
		public Vector3 CurrentSpeed { get; private set; }

		public void StartInterpolating(Vector3[] points, float[] speeds) {
			_points = points;
			_speeds = speeds;
			_t = 0f;
			CurrentPosition = points[0];
			// A single point gives no curve, so it stays there inactive.
			IsActive = points.Length > 1;
		}

		private void Update() {
			if (!IsActive) {
				return;
			}
			var tangent = Tangent(_t);
			// Only the first and last speeds count. For example, speeds {2, 5, 8} give 5 at t =
			// 0.5.
			var speed = Mathf.Lerp(_speeds[0], _speeds[_speeds.Length - 1], _t);
			CurrentSpeed = tangent.normalized * speed;
			// Dividing by |dB/dt| turns distance per frame into a step of t, so the point moves at
			// about the given speed. A zero tangent ends the curve at once.
			_t += tangent.magnitude > 0f ? speed * Time.deltaTime / tangent.magnitude : 1f;
			if (_t >= 1f) {
				_t = 1f;
				IsActive = false;
			}
			CurrentPosition = Point(_t);
		}

		private Vector3 Point(float t) {
			return Reduce(t, 1)[0];
		}

		private Vector3 Tangent(float t) {
			var p = Reduce(t, 2);
			// A degree-n Bezier's derivative is n times the difference of the last two de
			// Casteljau points.
			return (p[1] - p[0]) * (_points.Length - 1);
		}

		// de Casteljau's steps on the points at t, until the given number of points is left at the front
		private Vector3[] Reduce(float t, int left) {
			// Cloned so the curve's points stay unchanged.
			var p = (Vector3[])_points.Clone();
			for (int n = p.Length - 1; n >= left; n--)
				for (int i = 0; i < n; i++)
					p[i] = Vector3.LerpUnclamped(p[i], p[i + 1], t);
			return p;
		}
	}
}
