/*
 * Runs a floating "+N" resource popup as a coroutine: it appears at a world position, scales in,
 * drifts one unit up over about a second, and destroys itself. Queued popups share a static
 * timestamp so that each starts about half a second after the previous one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CIncomeText : MonoBehaviour
    {
        private static float _lastTime;

        public IEnumerator Show(int count, Sprite resSprite, Vector2 pos, bool isQueue)
        {
            if (isQueue)
            {
                // _lastTime marks when the next queued popup may start. At time 10 with _lastTime
                // 10.8, the delta is 0.8, _lastTime moves to 11.3, and this popup waits 0.8 s; if
                // _lastTime has already passed, it starts now and reserves until now + 0.5.
                var timeDelta = _lastTime - Time.time;
                if (timeDelta > 0)
                {
                    _lastTime += 0.5f;
                    yield return new WaitForSeconds(timeDelta);
                }
                else
                {
                    _lastTime = Time.time + 0.5f;
                }
            }

            // Only positive counts play the sound and get a plus sign; zero or negative counts
            // print as they are, silently.
            if (count > 0)
            {
                GameController.Instance.GetSoundManager().PlayOneShotSound("add_resource");
            }
            gameObject.SetActive(true);
            gameObject.GetComponent<Text>().text = count > 0 ? "+" + count.ToString() : count.ToString();
            transform.Find("icon").GetComponent<Image>().sprite = resSprite;

            var startPos = (Vector3) pos;
            transform.localPosition = Vector3.zero;
            startPos.z = transform.position.z;
            transform.position = startPos;

            var scale = 0f;
            // The scale grows by 3 per second, so popping in takes about a third of a second.
            while (scale <= 1f)
            {
                transform.localScale = new Vector3(scale, scale, 1);
                yield return null;
                scale += 3f * Time.deltaTime;
            }

            var endPosition = startPos + new Vector3(0, 1);
            // The drift reuses scale as a 0–1 progress value advancing by elapsed time, so it
            // lasts about a second.
            for (scale = 0; scale <= 1f; scale += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(startPos, endPosition, scale);
                yield return null;
            }
            Destroy(gameObject);
        }
    }
}
