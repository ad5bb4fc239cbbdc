/*
 * Per-worker inspector settings read by the states: home visibility, idle wait time and order
 * sounds.
 */
using System;
using UnityEngine;

namespace game
{
    [Serializable]
    public class WorkerConfig
    {
        public bool VisibleAtHomePoint = false;
        public float IdleWaitTime;
        public AudioClip AttackOrderReceiveSound;
        public AudioClip OrderReceivedSound;
    }
}
