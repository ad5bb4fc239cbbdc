using DG.Tweening;
using game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Action = System.Action;

using RotaryHeart.Lib.SerializableDictionary;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace game
{
    [System.Serializable]
    public class BubbleTypeToPrefabDictionary : UnitySerializedDictionary<CCartoonScene.BubbleType, GameObject>
    {
    }
}
