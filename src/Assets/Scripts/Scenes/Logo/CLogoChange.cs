/*
 * Replaces this object's Image sprite with Logos/logo.png from streaming assets when that file
 * exists; otherwise the sprite already assigned stays.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLogoChange : MonoBehaviour
    {
        void Start()
        {
            LoadLogoSprite();
        }

        void LoadLogoSprite()
        {
            string logoPath = Application.streamingAssetsPath + "/Logos/logo.png";
            if (!File.Exists(logoPath))
            {
                return;
            }

            gameObject.GetComponent<Image>().sprite = CommonIncludes.LoadNewSprite(logoPath);
        }
    }
}
