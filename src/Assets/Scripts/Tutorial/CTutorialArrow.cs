/*
 * Arrow marker that follows a target object every frame. World-space targets get a z offset. The
 * arrow is flipped when it passes fixed world coordinates near the top or right.
 */
using UnityEngine;

namespace game
{
    public class CTutorialArrow : MonoBehaviour
    {
        private GameObject _objectToPoint;
        private float _time;
        private bool _isUiObject;

        public void Initialize(GameObject objectToPoint)
        {
            _objectToPoint = objectToPoint;
            // A RectTransform marks a UI target, which gets no z offset; world targets are shifted
            // by -2 in z.
            _isUiObject = objectToPoint.GetComponent<RectTransform>() != null;
            SetTransform();
        }

        private void SetTransform()
        {
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.identity;

            transform.position = _objectToPoint.transform.position + new Vector3(0, 0, _isUiObject ? 0 : -2);

            // Above y 4.5 the arrow is rotated 180 degrees on x and y, and right of x 6.5 it is
            // mirrored horizontally. Scale and rotation are reset first, so these flips don't
            // build up across frames.
            if (transform.position.y > 4.5)
            {
                transform.localRotation = Quaternion.Euler(180, 180, 0);
            }

            if (transform.position.x > 6.5)
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }
        }
        
        // Update is called once per frame
        void Update()
        {
            SetTransform();
        }
    }

}
