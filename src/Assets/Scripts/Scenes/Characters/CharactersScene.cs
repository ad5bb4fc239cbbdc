/*
 * Connects every CharacterItemHolder under this object to one overview panel and handles Escape to
 * return to the main menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CharactersScene : MonoBehaviour
    {
        public Panel CharacterOverviewPanel;
        public Text CharacterOverviewText;

        private void Awake()
        {
            foreach (CharacterItemHolder charactersItemHolder in GetComponentsInChildren<CharacterItemHolder>().ToList())
            {
                // Each holder's first child Button fills the overview text with that holder's own
                // description and opens the panel.
                charactersItemHolder.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    CharacterOverviewText.text = charactersItemHolder.GetDescription();
                    CharacterOverviewPanel.Open();
                });
            }
        }

        private void Update()
        {
            // Escape leaves only while the overview panel isn't current, and it sets the static
            // flag so the main menu opens its extras panel.
            if (!CharacterOverviewPanel.IsCurrent && Input.GetKeyDown(KeyCode.Escape))
            {
                CMainMenuScene.OpenExtrasOnLoad = true;
                GameController.Instance.GetSceneManager().MoveToScene("MainMenuScene", true);
            }
        }
    }
}
