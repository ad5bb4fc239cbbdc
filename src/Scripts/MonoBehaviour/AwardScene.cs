using UnityEngine;
using UnityEngine.UI;


namespace game
{
    /// <summary>
    /// Drives the awards screen. Awake caches controllers and the hint's text fields, and then Init
    /// wires hover events on every mapped award object and swaps in the sprites of completed
    /// awards. Hovering shows a hint with translated name and description at the object, and Update
    /// keeps the hint on that object, hides it above a Y limit and goes back to the main menu on
    /// Escape.
    /// </summary>
    public class AwardScene : MonoBehaviour
    {
        [SerializeField] private GameObject _awardHint;
        [SerializeField] private AwardObjectToInfoDict _awardObjectToInfoDict = new AwardObjectToInfoDict();

        /// <summary>
        /// Hint is hidden while its anchored Y is at or above this, e.g. 350 hides it at the
        /// default 343 and 300 shows it.
        /// </summary>
        public float TopYHintLimit = 343;
        
        private TextReplaceController _textReplaceController;
        private IPlayerProfile _profile;
        
        private Text _hintName;
        private Text _hintDesc;
        
        private GameObject _currentHintObject;
        private RectTransform _hintRect;

        private void ShowHint(GameObject awardObject)
        {
            // The indexer throws if the hovered object is not a key of the dictionary.
            AwardInfo info = _awardObjectToInfoDict[awardObject];
            _awardHint.transform.position = awardObject.transform.position;
            _hintDesc.text = _textReplaceController.GetTextByKey(info.TranslationKey);
            // The name uses the description key plus "_name", e.g. "award_a" gives "award_a_name".
            _hintName.text = _textReplaceController.GetTextByKey(info.TranslationKey + "_name");
            _awardHint.SetActive(true);
            _currentHintObject = awardObject;
        }

        private void HideHint(GameObject obj)
        {
            _awardHint.SetActive(false);
            _currentHintObject = null;
        }

        private void Awake()
        {
            _textReplaceController = GameController.Instance.GetTextReplaceController();
            _profile = GameController.Instance.Profile;
            // Needs children called "title" and "text" with Text components, or the GetComponent
            // calls fail here.
            _hintName = _awardHint.transform.Find("title").GetComponent<Text>();
            _hintDesc = _awardHint.transform.Find("text").GetComponent<Text>();
            _hintRect = _awardHint.GetComponent<RectTransform>();
            // Init runs last because it reads _profile, which is set just above.
            Init();
        }

        private void Init()
        {
            foreach (var item in _awardObjectToInfoDict)
            {
                var linkObject = item.Key;
                var awardInfo = item.Value;

                var pointer = linkObject.GetComponent<PointerInterface>();
                pointer.PointerEnter.AddListener(ShowHint);
                pointer.PointerExit.AddListener(HideHint);

                // Only completed awards get their own sprite; other awards keep whatever the icon
                // already shows.
                if (_profile.IsAwardCompleted(awardInfo.Name))
                {
                    var icon = linkObject.transform.Find("icon").GetComponent<Image>();
                    icon.sprite = awardInfo.AwardSprite;
                    icon.SetNativeSize();
                }
            }
        }

        private void Update()
        {
            if (_currentHintObject != null)
            {
                _awardHint.transform.position = _currentHintObject.transform.position;
                // Visibility is set again on every frame, so the hint reappears once the followed
                // object moves back under the limit.
                _awardHint.SetActive(!(_hintRect.anchoredPosition.y >= TopYHintLimit));
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GameController.Instance.GetSceneManager().MoveToScene("MainMenuScene", true);
            }
        }
    }
}
