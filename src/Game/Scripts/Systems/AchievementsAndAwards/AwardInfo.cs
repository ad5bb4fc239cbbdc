/*
 * Asset that describes one award: its localization key, award type, sprite, collectable category,
 * an OnlyCE flag, an extra integer parameter and a collectable amount that defaults to 1.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "Award", menuName = "Award Data", order = 54)]
    public class AwardInfo : ScriptableObject
    {
        public string TranslationKey;
        public AwardType Name;
        public Sprite AwardSprite;
        public AwardCollectableType AwardCollectableType;
        public bool OnlyCE;
        [Header("Additional int param")]
        public int IntParam;
        public int CollectableAmount = 1;
    }
}
