/*
 * Walks the character through a sequence of waypoints, each given by a transform and an optional
 * animation name, using a coroutine. Activate restarts the walk from the first entry and stops any
 * walk still running. Each transform is mapped to its nearest waypoint, and the coroutine waits
 * for each move to finish before starting the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class MovementChainDict : UnitySerializedDictionary<Transform, string>
    {
    }

    [RequireComponent(typeof(CharacterController))]
    public class MovementChain : MonoBehaviour
    {
        public MovementChainDict ChainData;

        private CharacterController _characterController;
        private Coroutine _moveCoroutine;

        public void Activate()
        {
            if (_moveCoroutine != null) StopCoroutine(_moveCoroutine);
            if (_characterController == null) _characterController = GetComponent<CharacterController>();

            _moveCoroutine = StartCoroutine(MoveCoroutine());
        }

        private IEnumerator MoveCoroutine()
        {
            if (ChainData.Count == 0) yield break;

            foreach(KeyValuePair<Transform, string>  wayPoint in ChainData)
            {
                Point point = CWaypoints.Instance.GetNearPoint(wayPoint.Key.position);
                string moveAnimation = wayPoint.Value;
                if (!string.IsNullOrEmpty(moveAnimation)) _characterController.Animator.Play(moveAnimation);
                yield return _characterController.MoveToPoint(point);

                // When an animation was played, movement is stopped and one frame passes before
                // the next leg.
                if (!string.IsNullOrEmpty(moveAnimation)) {
                    _characterController.StopMoving();
                    yield return null;
                }
            }
        }
    }
}
