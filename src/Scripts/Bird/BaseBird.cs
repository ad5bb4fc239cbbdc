/*
 * Makes an animal move only between points on the perimeter of a fixed 20 by 11.2 rectangle, and
 * places it on a random perimeter point before the base wander loop begins.
 */
using UnityEngine;

namespace game {
	public class BaseBird : BaseAnimal {
        private void Start() {
            transform.localPosition = GetRandomPoint(GetRect());
            base.Start();
        }

        protected override Rect GetRect() {
            return new Rect(-10, -5.6f, 20, 11.2f);
        }

        protected override Vector3 GetRandomPoint(Rect rectangle) {
            // A distance along the perimeter is drawn and walked across the top, right, bottom and
            // then left edge; for this rectangle, 25 passes the 20-wide top and lands on the right
            // edge at (10, -5.6+5 = -0.6).
            float probe = Random.Range(0f, (rectangle.width + rectangle.height) * 2f);
            if(probe < rectangle.width) {
                return new Vector3(rectangle.xMin + probe, rectangle.yMax);
            }
            probe -= rectangle.width;

            if (probe < rectangle.height) {
                return new Vector3(rectangle.xMax, rectangle.yMin + probe);
            }
            probe -= rectangle.height;

            if (probe < rectangle.width) {
                return new Vector3(rectangle.xMin + probe, rectangle.yMin);
            }
            probe -= rectangle.width;

            return new Vector3(rectangle.xMin, rectangle.yMin + probe);
        }
    }
}
