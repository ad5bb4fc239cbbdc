/*
 * Gives its animator state a speed drawn once in Awake between minSpeed and maxSpeed, sets it on
 * entry, and sets transitionIndex to 1 on every update.
 */
using UnityEngine;

namespace game {
	public class StartRandomSetting : StateMachineBehaviour {
		public float minSpeed = 0.9f;
		public float maxSpeed = 1.2f;

		private float _speed;

		private void Awake() {
			_speed = Random.Range(minSpeed, maxSpeed);
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			animator.SetFloat("speed", _speed);
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			animator.SetInteger("transitionIndex", 1);
		}
	}
}
