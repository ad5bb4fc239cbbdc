/*
 * Holds one editable probability value on an animator state and has no behaviour of its own.
 */
using UnityEngine;

namespace game {
	public class TransitionProbability : StateMachineBehaviour {
		public float Probability = 0.5f;
	}
}
