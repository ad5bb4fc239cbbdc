/*
 * Serializable map from award GameObjects to their AwardInfo, so AwardScene can set it up in the
 * inspector.
 */
using System;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

namespace game
{
    [Serializable]
    public class AwardObjectToInfoDict : SerializableDictionaryBase<GameObject, AwardInfo> {}
}
