/*
 * Static coroutines that move a Transform toward a target at a given speed, one along a straight
 * line and one with an added arched offset. Each derives its duration as distance divided by
 * speed, advances a 0-to-1 progress by frame time, yields once per frame and ends by placing the
 * object exactly at the end point. Callers run them with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine;

namespace game {
	public class MoveCurves : MonoBehaviour {

        public static IEnumerator Parabola(Transform obj, Vector3 endPosition, float speed) {
            Vector3 horizontal = endPosition - obj.position;
            Vector3 vertical = new Vector3(0, 0.8120834f, -0.5835414f);
            vertical = vertical * horizontal.magnitude;
            Vector3 startPosition = obj.position;
            float fullTime = horizontal.magnitude / speed;
            for (float t = 0; t < 1; t += Time.deltaTime / fullTime) {
                // Height is 0 at t=0 and t=1 and peaks at 0.25 when t=0.5; for example, t=0.25
                // gives 0.1875.
                float height = -(t - 0.5f) * (t - 0.5f) + 0.25f;
                obj.position = startPosition + horizontal * t + vertical * height;
                yield return null;
            }
            obj.position = startPosition + horizontal * 1;
        }

        public static IEnumerator Line(Transform obj, Vector3 endPosition, float speed) {
            Vector3 horizontal = endPosition - obj.position;
            Vector3 startPosition = obj.position;
            float fullTime = horizontal.magnitude / speed;
            float t = 0;
            while (t < 1) {
                t += Time.deltaTime / fullTime;
                obj.position = startPosition + horizontal * t;
                yield return null;
            }
            obj.position = startPosition + horizontal * 1;
        }
    }
}
