/*
 * Gives each child image its own material copy and sets the detail texture's scale and offset from
 * the image's size and position within this container.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class ShiftController : MonoBehaviour
    {
        void Start()
        {
            var size = GetComponent<RectTransform>().rect.size;
            var images = gameObject.GetComponentsInChildren<Image>();
            foreach (var item in images)
            {
                if (item.gameObject == gameObject) continue;
            
                // Copying the material keeps other images that share it unchanged.
                item.material = new Material(item.material);
            
                // With a 1000x500 container, a 250x250 image at scale 1 gets scale (0.25, 0.5),
                // and an anchored position of (100, 50) gives offset (0.1, 0.1).
                var scale = Divide(item.rectTransform.rect.size, size);
                scale = Multiply(scale, item.rectTransform.localScale);
            
                item.material.SetTextureScale("_DetailAlbedoMap", scale);
                var r = Divide(item.rectTransform.anchoredPosition, size);
                item.material.SetTextureOffset("_DetailAlbedoMap", r);
            }
        }

        static Vector2 Divide(Vector2 a, Vector2 b) {
            return new Vector2(a.x / b.x, a.y / b.y);
        }    
        
        static Vector2 Multiply(Vector2 a, Vector2 b) {
            return new Vector2(a.x * b.x, a.y * b.y);
        }    
    }
}
