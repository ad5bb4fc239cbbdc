using UnityEngine;
using UnityEngine.Events;

namespace game
{
    // On a character's model: its work animations call Sync at the moment of the blow.
    public class AnimationHelper : MonoBehaviour
    {
        public UnityEvent AnimationSync = new UnityEvent();

        /// <summary>
        /// Called by animation events. CharacterController hands these listeners out as
        /// AnimationSyncEvent.
        /// </summary>
        public void Sync()
        {
            AnimationSync.Invoke();
        }
    }
}
