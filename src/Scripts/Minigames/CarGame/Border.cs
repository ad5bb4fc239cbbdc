/*
 * Moves a spawned border along a fixed direction while it is active. Its public actions forward
 * score, timer, shield and clear requests to the scene's CarGameController, so the Effect event
 * can trigger them on contact.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CarGame
{
	public class Border : MonoBehaviour
	{
		public bool isHit;

		public bool isNegative;

		public float speed;

		/// <summary>
		/// Dividing the whole vector by the length of its x/y part makes the in-plane step one unit
		/// per second, before Start scales it by speed.
		/// </summary>
		private Vector3 direction = new Vector3(-19.51863f, -10.59405f, -16.39346f) / new Vector2(-19.51863f, -10.59405f).magnitude;

		private bool isActive;
		
		public UnityEvent Effect;

		private CarGameController controller;
		
		private void Start()
		{
			direction *= speed;
			controller = FindObjectOfType<CarGameController>();
		}

		public void ControllerUpdate(float deltaTime)
		{
			if(!isActive)
				return;
			transform.position += direction * deltaTime;
		}

		public void SetActive(float speedFactor, bool isActivated)
		{
			direction *= speedFactor;
			isActive = isActivated;
			isHit = false;
		}

		public void AddScore()
		{
			controller.ChangeScore(1);
		}
		
		public void SubScore()
		{
			controller.ChangeScore(-1);
		}
		
		public void FreezeTimer()
		{
			controller.PauseTimer(transform.position);
		}
		
		public void ActivateShield()
		{
			controller.ActivateShield();
		}
		
		public void DestroyBorders()
		{
			controller.DestroyBorders();
		}
	}
}
