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
            foreach (var subscribtion in Subscribtions)
            {
                subscribtion.OnTriggerActivated.AddListener(() =>
                {
                    OnTrigger.Invoke();
                });
            }
        }
    }
}
