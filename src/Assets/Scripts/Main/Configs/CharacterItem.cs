/*
 * Editor-creatable asset that holds a character's name and description localization keys and the
 * prefab used for that character.
 */
using UnityEngine;
using SerializeField = UnityEngine.SerializeField;

namespace game
{
    [CreateAssetMenu(fileName = "CharacterItem", menuName = "CharacterItem", order = 59)]
    public class CharacterItem : ScriptableObject
    {
        [SerializeField] public string NameKey;
        [SerializeField] public string DescKey;
        [SerializeField] public GameObject CharacterPrefab;
    }
}
