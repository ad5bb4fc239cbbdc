/*
 * A marker with red and green child objects that shows exactly one of them as a hit indicator, or
 * hides both, placed at a given transform's position. It needs children named "red" and "green",
 * and it starts hidden.
 */
using UnityEngine;

namespace game
{
    public class HitCircle : MonoBehaviour
    {
        private GameObject _red;
        private GameObject _green;

        private void Awake()
        {
            _red = transform.Find("red").gameObject;
            _green = transform.Find("green").gameObject;
            Hide();
        }

        public void Hide()
        {
            _green.SetActive(false);
            _red.SetActive(false);
        }

        public void Show(bool isGreen)
        {
            _green.SetActive(isGreen);
            _red.SetActive(!isGreen);
        }

        public void SetTransformPos(Transform t)
        {
            transform.position = t.position;
        }
    }
}
