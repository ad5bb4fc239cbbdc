/*
 * Holds dialog data as assets: a DialogSO keeps an ordered list of statements, each carrying a
 * character key, a text key and a side, and a DialogCharactersSO maps string keys to a character's
 * prefab and default side.
 */
using System;
using System.Collections.Generic;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

namespace ScriptableObjects
{
    [Serializable]
    public class DialogStatement
    {
        public string CharacterAssetKey;
        public string ReplicaTranslationKey;
        public bool ShowFromRight;
    }

    /// <summary>
    /// The order value places this entry among the other items of the editor's create menu.
    /// </summary>
    [CreateAssetMenu(fileName = "Dialog", menuName = "Dialog", order = 61)]
    public class DialogSO : ScriptableObject
    {
        public bool StartFormRight;
        public List<DialogStatement> Statements = new List<DialogStatement>();

        /// <summary>
        /// Returns the list itself, not a copy, so changes made by a caller change the asset's own
        /// statements.
        /// </summary>
        public List<DialogStatement> GetStatements()
        {
            return Statements;
        }
    }

    [Serializable]
    public class DialogCharacterData
    {
        public GameObject DialogPrefab;
        public bool RightSidePosDefault;
    }

    [Serializable]
    public class DialogCharactersDictionary : SerializableDictionaryBase<string, DialogCharacterData>
    {
    }

    [CreateAssetMenu(fileName = "DialogCharacters", menuName = "Dialog Characters", order = 62)]
    public class DialogCharactersSO : ScriptableObject
    {
        public DialogCharactersDictionary Characters = new DialogCharactersDictionary();
    }
}
