/*
 * Visibility condition that shows a map button only once the referenced level's Stats show a medal
 * above zero.
 */
using UnityEngine;

namespace game
{
	[RequireComponent(typeof(MapButton))]
	public class LevelVisibilityCondition_TargetLevelUnlocked : MonoBehaviour, ILevelVisibilityCondition
	{
		public MapButton TargetLevel;

		public bool IsMet()
		{
			return TargetLevel.Stats.Medal > 0;
		}
	}
}
