/*
 * Unlock condition that needs every listed flag set in the current profile. It returns false at
 * the first missing flag, and an empty list passes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
	[RequireComponent(typeof(MapButton))]
	public class LevelUnlockCondition_ProfileFlagsSet : MonoBehaviour, ILevelUnlockCondition
	{
		public List<string> TargetFlags;

		public bool IsMet()
		{
			var profile = GameController.Instance.Profile;
			foreach (var flag in TargetFlags)
			{
				if (!profile.HasFlag(flag))
				{
					return false;
				}
			}
			return true;
		}
	}
}
