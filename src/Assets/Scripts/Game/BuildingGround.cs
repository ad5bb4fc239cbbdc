/*
 * Sets the object's SpriteRenderer to the sprite mapped for a chosen ground colour. The mapping
 * lives in an inspector-serialized dictionary. CLevelConfig.OnValidate calls this on every ground
 * in the scene.
 */
using System;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

namespace game
{
    public class BuildingGround : MonoBehaviour
    {
        public enum GroundTypes
        {
            GINGER,
            GREEN,
            YELLOW,
            BLUE,
            VIOLET,
            RED,
        }

        [SerializeField]
        private GroundTypeToSpriteDict _groundTypeToSprite = new GroundTypeToSpriteDict();

        public void SetGroundSprite(GroundTypes type)
        {
            if (_groundTypeToSprite.ContainsKey(type) == false)
            {
                // A missing mapping is logged and the current sprite is left unchanged.
                Debug.LogError($"{gameObject.name} does not contains ground sprite for type {type}.");
                return;
            }

            GetComponent<SpriteRenderer>().sprite = _groundTypeToSprite[type];
            
        }
    }

    /// <summary>
    /// Concrete non-generic subclass, so Unity can serialize the dictionary type.
    /// </summary>
    [Serializable]
    public class GroundTypeToSpriteDict : SerializableDictionaryBase<BuildingGround.GroundTypes, Sprite>
    {
    }
}
