/*
 * Shared helpers for gameplay code: the tilted ground plane's directions, angles and turns on that
 * plane, colour conversion, loading a sprite from a file, delayed and end-of-frame actions, and
 * random picks from lists. The interpolation coroutines all route through one private Lerp, which
 * differs only in the value type and in whether scaled or unscaled time drives it. The coroutine
 * helpers return enumerators, so they do nothing until a MonoBehaviour starts them, as
 * ExecAfterDelay and ExecAtTheEndOfFrame do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace game
{
    public static class CommonIncludes
    {
        // the level's ground is a plane seen at an angle: the further up, the deeper
        public static float PlaneAngle => 0.1f;
        public static Vector3 PlaneForwardDirection => Vector3.up;

        public static int LastClickFrameNumber;
        public static int LastMouseEnterFrameNumber;

        // the first object of that name below the given one, inactive ones too
        public static GameObject GetChildGameObject(this GameObject fromGameObject, string withName)
        {
            // GetComponentsInChildren includes the object itself, which is skipped here; returns
            // null when no child has the name.
            foreach (var t in fromGameObject.GetComponentsInChildren<Transform>(true))
                if (t.gameObject != fromGameObject && t.gameObject.name == withName)
                    return t.gameObject;
            return null;
        }

        public static Sprite LoadNewSprite(string filePath, float pixelsPerUnit = 100)
        {
            // The 2x2 size is only a starting point that LoadImage replaces with the image's own
            // size; null comes back for a missing file or bytes that are not an image.
            var texture = new Texture2D(2, 2);
            if (!File.Exists(filePath) || !texture.LoadImage(File.ReadAllBytes(filePath)))
                return null;
            texture.name = Path.GetFileNameWithoutExtension(filePath);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
        }

        public static Color ConvertColor(int r, int g, int b, int a)
        {
            // Example: (255, 128, 0, 255) gives (1, about 0.502, 0, 1).
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        public static bool IsPeopleTypesEqual(E_PEOPLE_TYPE a, E_PEOPLE_TYPE b)
        {
            // The small and the big gremlin count as the same type; any other pair matches only
            // when equal.
            bool IsGremlin(E_PEOPLE_TYPE t) => t == E_PEOPLE_TYPE.E_GREMLIN || t == E_PEOPLE_TYPE.E_GREMLIN_BIG;
            return a == b || (IsGremlin(a) && IsGremlin(b));
        }

        // degrees of the direction from a to b
        public static float AngleBetweenVector2(Vector2 a, Vector2 b)
        {
            // Example: a = (0, 0) and b = (0, 1) give 90; b = (-1, 0) gives 180.
            Vector2 difference = b - a;
            return Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        }

        // the turn of a model that faces the viewer towards a direction on the plane
        public static Quaternion DirectionByVector2(Vector2 dir)
        {
            // Example: dir (0, -1) gives a turn of 0 degrees, dir (1, 0) gives 90.
            return Quaternion.Euler(0f, Mathf.Atan2(dir.x, -dir.y) * Mathf.Rad2Deg, 0f);
        }

        public static IEnumerator DoAfterSeconds(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        // in real time: it runs on while the game is paused (a dialog stops the time)
        public static IEnumerator UniversalTimeLerp(float from, float to, float time, Action<float> setter)
        {
            // Unscaled time keeps advancing when Time.timeScale is 0, while the other overloads
            // use scaled Time.deltaTime and stall.
            return Lerp(from, to, time, Mathf.Lerp, setter, () => Time.unscaledDeltaTime);
        }

        public static IEnumerator UniversalLerp(float from, float to, float time, Action<float> setter)
        {
            return Lerp(from, to, time, Mathf.Lerp, setter);
        }

        public static IEnumerator UniversalLerp(Vector3 from, Vector3 to, float time, Action<Vector3> setter)
        {
            return Lerp(from, to, time, Vector3.Lerp, setter);
        }

        // there and back again; not once: for as long as it runs
        public static IEnumerator UniversalPingPongLerp(float from, float to, float time, bool once, Action<float> setter)
        {
            // Each yield runs the leg as a nested coroutine and waits for it, so one round trip
            // lasts twice the given time.
            do
            {
                yield return Lerp(from, to, time, Mathf.Lerp, setter);
                yield return Lerp(to, from, time, Mathf.Lerp, setter);
            } while (!once);
        }

        private static IEnumerator Lerp<T>(T from, T to, float time, Func<T, T, float, T> lerp, Action<T> setter,
            Func<float> deltaTime = null)
        {
            // Example: time 1 and steps of 0.3 pass 0, 0.3, 0.6 and 0.9 to the setter, then
            // exactly to. With time 0 or less the loop never runs and to is set at once without
            // yielding.
            for (float passed = 0f; passed < time; passed += deltaTime?.Invoke() ?? Time.deltaTime)
            {
                setter(lerp(from, to, passed / time));
                yield return null;
            }
            setter(to);
        }
    }

    public static class MonoBehaviourExtensions
    {
        public static void ExecAfterDelay(this MonoBehaviour mb, Action action, float delay)
        {
            // The coroutine runs on the given behaviour, so it stops along with it if its object
            // is deactivated or destroyed.
            mb.StartCoroutine(CommonIncludes.DoAfterSeconds(delay, action));
        }

        public static void ExecAtTheEndOfFrame(this MonoBehaviour mb, Action action)
        {
            mb.StartCoroutine(AtTheEndOfFrame(action));
        }

        private static IEnumerator AtTheEndOfFrame(Action action)
        {
            // WaitForEndOfFrame resumes after the frame has been rendered.
            yield return new WaitForEndOfFrame();
            action();
        }
    }

    public static class ListExtensions
    {
        public static T SelectRandom<T>(this List<T> list)
        {
            // The upper bound is exclusive for ints; an empty list gives index 0 and throws.
            return list[Random.Range(0, list.Count)];
        }

        public static List<T> SelectRandomNonDistinct<T>(this List<T> list, int count)
        {
            // Picks may repeat; a count of 0 gives an empty list.
            return Enumerable.Range(0, count).Select(_ => list.SelectRandom()).ToList();
        }

        public static List<T> SelectRandomDistinct<T>(this List<T> list, int count)
        {
            // Sorting by random keys shuffles the list; a count larger than the list returns every
            // item, and equal items at different positions can both be picked.
            return list.OrderBy(_ => Random.value).Take(count).ToList();
        }
    }

    public static class SpriteRendererExtensions
    {
        public static void AddPolygonCollider2D(this SpriteRenderer renderer)
        {
            // Unity shapes a PolygonCollider2D from the sprite on the same object when it is
            // added.
            renderer.gameObject.AddComponent<PolygonCollider2D>();
        }
    }
}
