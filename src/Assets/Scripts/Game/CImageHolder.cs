/*
 * Steps through a list of sprites on whichever component the object has, SpriteRenderer first and
 * UI Image otherwise. On enable it finds which list entry is currently shown. Every change goes
 * through SetSpriteByIndex, which rejects out-of-range indices and the current index. AutoUpdate
 * plays forward through the list over a given time with a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CImageHolder : MonoBehaviour
    {
        public List<Sprite> Sprites = new List<Sprite>();

        private SpriteRenderer _spriteRenderer;
        private Image _image;
        /// <summary>
        /// Index in Sprites of the shown sprite; stays -1 when the shown sprite is not listed and
        /// the list is empty.
        /// </summary>
        private int _currentIndex = 0;

        void OnEnable()
        {
            _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            _image = gameObject.GetComponent<UnityEngine.UI.Image>();

            // Unity objects convert to false when the component is missing; with neither renderer
            // present, the component removes itself.
            if (_spriteRenderer == false && _image == false)
            {
                Destroy(this);
                return;
            }

            SetIndex();

        }

        private void SetIndex()
        {
            var sprite = _spriteRenderer ? _spriteRenderer.sprite : _image.sprite;
            _currentIndex = Sprites.FindIndex(s => s == sprite);
            // If the shown sprite is not in the list, the index is -1, so index 0 passes the guard
            // and the first sprite is shown (if any exist).
            if (_currentIndex < 0)
                SetSpriteByIndex(0);
        }

        public void SetSpriteBy(int index)
        {
            SetSpriteByIndex(index);
        }
        public bool SetSpriteByIndex(int index)
        {
            // Returning false for out-of-range or unchanged indices lets NextSprite and PrivSprite
            // report that the end of the list was reached.
            if (index < 0 || index >= Sprites.Count || index == _currentIndex)
                return false;

            if(_spriteRenderer)
                _spriteRenderer.sprite = Sprites[index];
            else _image.sprite = Sprites[index];
            
            _currentIndex = index;

            return true;
        }

        /// <summary>
        /// Advances one entry without wrapping; returns false when already on the last sprite.
        /// </summary>
        public bool NextSprite()
        {
            return SetSpriteByIndex(_currentIndex + 1);
        }
        /// <summary>
        /// Steps back one entry; returns false when already on index 0.
        /// </summary>
        public bool PrivSprite()
        {
            return SetSpriteByIndex(_currentIndex - 1);
        }

        public void NextSpriteV()
        {
            SetSpriteByIndex(_currentIndex + 1);
        }

        public void NextSpriteC()
        {
            // Wraps around: with 4 sprites at index 3, (3+1)%4 gives 0.
            SetSpriteByIndex((_currentIndex + 1) % Sprites.Count);
        }

        public int GetCount()
        {
            return Sprites.Count;
        }

        public void RandomSprite()
        {
            // The int overload of Random.Range excludes the upper bound, giving 0..Count-1;
            // picking the current index changes nothing.
            var rand = Random.Range(0, Sprites.Count);
            SetSpriteByIndex(rand);
        }

        public void AutoUpdate(float time)
        {
            // The index is forced to 0 without changing the shown sprite, so the coroutine steps
            // from entry 1 to the last.
            _currentIndex = 0;
            StartCoroutine(SwitchImageByTimer(time));
        }
        IEnumerator SwitchImageByTimer(float time)
        {
            if (Sprites.Count <= 1 || _currentIndex >= Sprites.Count)
                yield break;

            // Example: 5 sprites from index 0 gives count 4; with time 2, it waits 0.5 s before
            // each of the four steps and ends on the last sprite.
            var count = Sprites.Count - _currentIndex - 1;
            float waitTime = time / count;
            for (int i = 0; i < count; i++)
            {
                yield return new WaitForSeconds(waitTime);
                NextSprite();
            }
        }

    }
}
