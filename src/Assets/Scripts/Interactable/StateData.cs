/*
 * Serialized description of one step of an interactable's state machine: price, income, required
 * workers, work time and start and end interaction data. OnAfterDeserialize records the authored
 * WorkTime so ResetWorkTime can restore it after play changes it. GetCopy builds a separate
 * instance with deep-copied collections and price data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using game;

namespace Interactable
{
	[Serializable]
	public class StateData : ISerializationCallbackReceiver
	{
		public string StateName;

		public string TitleOverride;

		[NonSerialized]
		public int Index;

		public List<Sprite> RequiredResSprites = new List<Sprite>();

		public StatePrice Price;

		public StateIncome Income;

		public List<RequiredWorker> RequiredWorkers;

		public float WorkTime;

		[NonSerialized]
		public bool PricePayed;

		public Interaction Interaction;

		private float _initialDuration;

		public StateTransition Transition { get; set; }

		public string GetAnimationByWorkerType(E_PEOPLE_TYPE type)
		{
			// With several workers of the same type, the first match's animation is returned; no
			// match throws.
			int index = RequiredWorkers.FindIndex(w => w.WorkerType == type);
			if (index == -1)
			{
				throw new Exception($"GetAnimationByWorkerType - no worker of type {type} was found in StateData.");
			}
			return RequiredWorkers[index].Animation;
		}

		public bool IsAutostart()
		{
			// E_TIME_MANUAL makes IsTimeState true but not IsAutostart.
			return RequiredWorkers.Select(rw => rw.WorkerType).Contains(E_PEOPLE_TYPE.E_TIME);
		}

		public bool IsTimeState()
		{
			return RequiredWorkers.Select(rw => rw.WorkerType).Any(el => el == E_PEOPLE_TYPE.E_TIME || el == E_PEOPLE_TYPE.E_TIME_MANUAL);
		}

		public void TriggerAnimationSync()
		{
			// Requires Transition to have been assigned.
			Transition.OnAnimationSync.Invoke();
		}

		public void ResetWorkTime()
		{
			WorkTime = _initialDuration;
		}

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			_initialDuration = WorkTime;
		}

		public StateData GetCopy()
		{
			// Transition, Index and PricePayed keep their defaults, so a copy starts unpaid with
			// no transition; Interaction is rebuilt from deep copies of its two parts.
			return new StateData
			{
				StateName = StateName,
				TitleOverride = TitleOverride,
				RequiredResSprites = ReflectionHelper.DeepCopy(RequiredResSprites),
				Price = ReflectionHelper.DeepCopy(Price),
				Income = ReflectionHelper.DeepCopy(Income),
				RequiredWorkers = ReflectionHelper.DeepCopy(RequiredWorkers),
				WorkTime = WorkTime,
				_initialDuration = _initialDuration,
				Interaction = new Interaction
				{
					StartInteraction = ReflectionHelper.DeepCopy(Interaction.StartInteraction),
					EndInteraction = ReflectionHelper.DeepCopy(Interaction.EndInteraction)
				}
			};
		}
	}
}
