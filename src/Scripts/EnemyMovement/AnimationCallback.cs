using UnityEngine;
using UnityEngine.Events;

namespace game
{
    // On an animated object: its animation calls Callback at the moment the others wait for.
    public class AnimationCallback : MonoBehaviour
    {
        public UnityEvent CallbackEvent = new UnityEvent();

        public void Callback()
        {
            CallbackEvent.Invoke();
        }
    }
}
