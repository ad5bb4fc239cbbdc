/*
 * Flies an object across the screen on repeated random curved paths. Start computes a border that
 * extends SaveDistanse beyond the camera view. Each path runs from one random border point to
 * another through a control point pushed sideways from the midpoint, and it is handed to an
 * Interpolation component added in Awake. Update copies the interpolated position, turns the
 * object toward the current velocity, and starts a new path when interpolation ends or the object
 * passes 20 units from the origin on x or y.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game {
	public class CBird3D : MonoBehaviour {
		public static List<int> Ints;
		public float Speed = 10f;
		public float SaveDistanse = 1f;

		private Vector2 _screenBorderLeftDown;
		private Vector2 _screenBorderRightUp;
		private Interpolation _interpolation;
		private Transform _transform;
		private float _stableZ;

		private readonly float _sqrt2 = Mathf.Sqrt(2f);

		private void Awake() {
			_interpolation = gameObject.AddComponent<Interpolation>();
		}
	    private void Start() {
            _stableZ = -20;

            _transform = gameObject.transform;

	        _screenBorderLeftDown = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
	        _screenBorderLeftDown -= new Vector2(SaveDistanse, SaveDistanse);

	        _screenBorderRightUp = (Vector2)Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
	        _screenBorderRightUp += new Vector2(SaveDistanse, SaveDistanse);

			GenerateRandomPath();
		}

		private void Update() {
			if (!_interpolation.IsActive || IsFarFarAway()) {
				GenerateRandomPath();
				return;
			}
			_transform.position = _interpolation.CurrentPosition;
			// Rotates the model's left axis onto the velocity mapped into the x-z plane, with the
			// y component scaled by the square root of 2.
			var q = Quaternion.FromToRotation(Vector3.left, new Vector3(_interpolation.CurrentSpeed.x, 0, _interpolation.CurrentSpeed.y * _sqrt2));
			_transform.localRotation = q;
		}

		private bool IsFarFarAway() {
			return Mathf.Abs(_transform.position.x) > 20 || Mathf.Abs(_transform.position.y) > 20;
		}

		private void GenerateRandomPath() {
			var start = RandomOutCamPosition();
			var end = RandomOutCamPosition();

			var dir = (end - start) / 2;
			// The offset is perpendicular to the half-chord and scaled by a random value from 0 to
			// 1, so the curve bows to one side by up to the half-chord's length.
			var offset = new Vector3(dir.y, -dir.x) * Random.Range(0f, 1);

			var control = start + dir - offset;

			start.z = _stableZ;
            end.z = _stableZ;
            control.z = _stableZ;
            _transform.position = start;
			_interpolation.StartInterpolating(new[] { start, control, end }, new[] { Speed, Speed});
		}

		private Vector3 RandomOutCamPosition() {
			var d = _screenBorderRightUp - _screenBorderLeftDown;
			var perimeter = (d.x + d.y) * 2f;
			// The probe is a distance along the border, consumed rightward along the bottom, up
			// the right side, leftward along the top, then down the left side; a 10x6 border with
			// probe 19 gives dx1 10, dy1 6 and dx2 3, which puts the point 7 right of and 6 above
			// the lower-left corner.
			var probe = Random.Range(0f, perimeter);

			var dx1 = Mathf.Min(probe, d.x);
			probe -= dx1;

			var dy1 = Mathf.Min(probe, d.y);
			probe -= dy1;

			var dx2 = Mathf.Min(probe, d.x);
			probe -= dx2;

			var dy2 = Mathf.Min(probe, d.y);
			probe -= dy2;

			return new Vector2(_screenBorderLeftDown.x + dx1 - dx2, _screenBorderLeftDown.y + dy1 - dy2);
		}
	}
}
