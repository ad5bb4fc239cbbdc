/*
 * Serializable pairing of a speech-bubble type with its 2D position, edited as inspector data.
 */
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class BubbleData
    {
        public CCartoonScene.BubbleType Type;
        public Vector2 BubblePos;
    }
}
