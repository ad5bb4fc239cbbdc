/*
 * Picks a weighted random outgoing transition each time its animator state is entered and writes a
 * one-based index to the animator's transitionIndex parameter. The weights are turned into a
 * running sum once in Awake and sampled on every entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game {
	public class RandomNextAnimation : StateMachineBehaviour {
		public List<float> TransitionProbabilities = new List<float>();

		float[] _probabilitiesSum;
		int _count;

		private void Awake() {
			_count = TransitionProbabilities.Count;
			if (_count <= 0) {
				return;
			}

			_probabilitiesSum = new float[_count];
			_probabilitiesSum[0] = TransitionProbabilities[0];
			for (int i = 1; i < _count; i++) {
				_probabilitiesSum[i] = _probabilitiesSum[i-1] + TransitionProbabilities[i];
			}
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			OnState(animator);
		}

		private void OnState(Animator animator) {
			if (_count <= 0) {
				return;
			}

			// Weights 0.2, 0.5 and 0.3 give sums 0.2, 0.7 and 1.0; a draw of 0.45 first falls
			// under 0.7, so idx is 1 and transitionIndex becomes 2.
			var prob = Random.Range(0f, _probabilitiesSum[_count - 1]);
			var idx = 0;
			for (int i = 0; i < _count; i++) {
				if (prob < _probabilitiesSum[i]) {
					idx = i;
					break;
				}
			}
			animator.SetInteger("transitionIndex", idx + 1);
		}
	}
}
