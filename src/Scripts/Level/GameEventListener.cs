/*
 * Forwards each activation of every listed GameEventTrigger to its own OnTrigger event,
 * subscribing once in Awake; triggers added to the list afterwards are not subscribed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class GameEventListener : MonoBehaviour
    {
        public List<GameEventTrigger> Subscribtions;
        public UnityEvent OnTrigger;

        void Awake()
        {
            foreach (var subscription in Subscribtions)
            {
                subscription.OnTriggerActivated.AddListener(() =>
                {
                    OnTrigger.Invoke();
                });
            }
        }
    }
}
