/*
 * Unlock condition that is met once the referenced map button's Stats show a medal above zero.
 */
using UnityEngine;

namespace game
{
	[RequireComponent(typeof(MapButton))]
	public class LevelUnlockCondition_TargetLevelUnlocked : MonoBehaviour, ILevelUnlockCondition
	{
		public MapButton TargetLevel;

		public bool IsMet()
		{
			return TargetLevel.Stats.Medal > 0;
		}
	}
}
