/*
 * Serializable pairing of a worker type with the animation name it plays, plus a fixed list of
 * animation names and a check that is false for E_TIME and E_TIME_MANUAL.
 */
using System;
using System.Collections.Generic;

namespace Interactable
{
	[Serializable]
	public class RequiredWorker
	{
		private static List<string> _validAnimations = new List<string>
		{
			"", "chop", "search", "build", "dig", "pick", "mana_collect", "hide", "attack", "magic",
			"drink", "fishing"
		};

		public game.E_PEOPLE_TYPE WorkerType;

		public string Animation;

		private bool IsAnimationFieldVisible()
		{
			return WorkerType != game.E_PEOPLE_TYPE.E_TIME && WorkerType != game.E_PEOPLE_TYPE.E_TIME_MANUAL;
		}
	}
}
