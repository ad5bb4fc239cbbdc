/*
 * Makes a GameObject wander forever between random points inside a rectangle in its parent's
 * space. Start caches the Animator and launches a coroutine that picks a point, sets the
 * orientation and speed parameters, lerps to the point, sets speed to 0 and waits one to three
 * seconds. Subclasses change the area and how points are chosen by overriding GetRect and
 * GetRandomPoint.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace game {
	public class BaseAnimal : MonoBehaviour {
		public float speed = 1f / 3f;
        public float width;
        public float height;
        private Animator _animator;

		protected void Start () {
            _animator = GetComponent<Animator>();
            StartCoroutine(LiveCycle(GetRect()));
		}

        protected virtual Rect GetRect() {
            // The rectangle is centred on the starting local position; for example, position (2,1)
            // with width 4 and height 2 gives x from 0 to 4 and y from 0 to 2.
            return new Rect((Vector2)transform.localPosition - new Vector2(width, height)*0.5f, new Vector2(width, height));
        }

        private void SetOrientation(Vector3 from, Vector3 to) {
            Vector2 dir = (Vector2)(to - from);
            dir.Normalize();
            if(_animator != null){
                // Each orientation parameter is written only if the Animator declares it.
                if (_animator.parameters.Any(p => p != null && p.name == "v_orientation")) {
                    _animator.SetFloat("v_orientation", dir.y * 2f);
                }
            }
            if(_animator != null){
                if (_animator.parameters.Any(p => p != null && p.name == "h_orientation")) {
                    _animator.SetFloat("h_orientation", dir.x * 2f);
                }
            }
        }

        private IEnumerator LiveCycle(Rect rectangle) {
            while(true) {
                Vector3 randomPoint = GetRandomPoint(rectangle);
                // Keeps the current depth so that only x and y change.
                randomPoint.z = transform.localPosition.z;

                Vector3 startPos = transform.localPosition;

                SetOrientation(startPos, randomPoint);

                _animator.SetFloat("speed", speed);
                float t = 0;
                // This value is a rate: progress per second is speed divided by distance, so each
                // leg takes distance/speed seconds; for example, 2 units at speed 1/3 takes 6
                // seconds.
                float time = speed / (startPos - randomPoint).magnitude;
                while (t < 1) {
                    transform.localPosition = Vector3.Lerp(startPos, randomPoint, t);
					yield return null;
                    t += Time.deltaTime * time;
                }
                transform.localPosition = randomPoint;
                _animator.SetFloat("speed", 0);
                yield return new WaitForSeconds(Random.Range(1f, 3f));
            }
        }

        protected virtual Vector3 GetRandomPoint(Rect rectangle) {
            float x = Random.Range(rectangle.min.x, rectangle.max.x);
            float y = Random.Range(rectangle.min.y, rectangle.max.y);
            return new Vector3(x, y);
        }
	}
}
