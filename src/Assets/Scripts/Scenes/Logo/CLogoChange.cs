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
            string LogoPath = Application.streamingAssetsPath + "/Logos/logo.png";
            if (!File.Exists(LogoPath))
            {
                return;
            }

            gameObject.GetComponent<Image>().sprite = CommonIncludes.LoadNewSprite(LogoPath);
        }
    }
}
