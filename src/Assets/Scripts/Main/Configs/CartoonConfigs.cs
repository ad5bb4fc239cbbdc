/*
 * Asset data for a cartoon sequence: an animation prefab plus ordered frames. Each frame has a
 * translation key, an animator trigger name that defaults to "Next", and its speech bubbles.
 */
using System.Collections.Generic;
using UnityEngine;
using SerializeField = UnityEngine.SerializeField;

namespace game
{   [System.Serializable]
    public class CartoonFrame
    {
        public string TranslationKey;
        public string AnimatorTrigger = "Next";
        public List<BubbleData> Bubbles;
    }

    [CreateAssetMenu(fileName = "CartoonSO", menuName = "CartoonSO", order = 60)]
    public class CartoonSO : ScriptableObject
    {
        public GameObject AnimationPrefab;
        public List<CartoonFrame> Frames;
    }
}
