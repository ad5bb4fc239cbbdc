/*
 * Moves a sphinx along a fixed route, one leg each time its interactable moves to a new state or
 * finishes all states. At Start, the points of an optional Graph component become world positions
 * snapped to the nearest waypoints. Each interactable state event starts a flight to the next
 * point. Once the list is used up, further events do nothing.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
	public class Sphinx : CharacterController
	{
		/// <summary>
		/// Route built at Start; empty when the object has no Graph component.
		/// </summary>
		public readonly List<Point> MoveWaypoints = new List<Point>();
		
		[HideInInspector] public InteractableObject InteractableObject;
		
		/// <summary>
		/// Index of the next route point to fly to; it only ever grows.
		/// </summary>
		private int _currentWaypointIndex = 0;

		private void Start()
		{
			GetComponent<Graph>()?.Points.ForEach(p =>
			{
				// Graph points are local to this object, so they are converted to world space
				// before snapping.
				MoveWaypoints.Add(CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point)));
			});
			InteractableObject = GetComponent<InteractableObject>();
			InteractableObject.StatesApi.OnNewCurrentState.AddListener(OnStateCompleted);
			InteractableObject.StatesApi.OnAllStatesFinished.AddListener(OnStateCompleted);
			StateMachine.SetState(new EmptyState());
			StartRotation = Quaternion.Euler(0.0f, -90.0f, 35.7f);
		}

		/// <summary>
		/// With three route points, the first three state events fly to points 0, 1 and 2, and any
		/// later event returns early.
		/// </summary>
		private void OnStateCompleted()
		{
			if (_currentWaypointIndex >= MoveWaypoints.Count) {
				return;
			}
			StateMachine.SetState(new SphinxFlyState(this, MoveWaypoints[_currentWaypointIndex]));
			_currentWaypointIndex++;
		}

		/// <summary>
		/// Adapts the handler to the state-change event's signature.
		/// </summary>
		private void OnStateCompleted(StateInfo arg0)
		{
			OnStateCompleted();
		}
	}
}
