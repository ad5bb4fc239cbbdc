/*
 * Jitters the local position by up to ±Magnitude on x and y each frame for the given time, then
 * restores the rest position. Calling Shake during a running shake restarts the timer but keeps
 * the rest position recorded by the first call, so repeated shakes do not drift.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class CameraShakeBehavior : MonoBehaviour
    {


        public float Magnitude = 1f;
        

        Coroutine _cameraShakeCoroutine;
        Vector3 _originalPos;

        public void Shake(float time)
        {
            // The rest position is recorded only when no shake is running, because during a shake
            // localPosition holds a shaken offset.
            if (_cameraShakeCoroutine != null)
                StopCoroutine(_cameraShakeCoroutine);
            else
                _originalPos = transform.localPosition;
            _cameraShakeCoroutine = StartCoroutine(CameraShake(time));
        }

        IEnumerator CameraShake(float time)
        {
            while (time > 0)
            {
                time -= Time.deltaTime;
                float offsetX = Random.Range(-1f, 1f) * Magnitude;
                float offsetY = Random.Range(-1f, 1f) * Magnitude;
                transform.localPosition = new Vector3(_originalPos.x + offsetX, _originalPos.y + offsetY, _originalPos.z);
                yield return null;
            }

            transform.localPosition = _originalPos;
            // Cleared so the next Shake records a fresh rest position.
            _cameraShakeCoroutine = null;
        }

        
    }
}
