/*
 * Shows a level walkthrough loaded from Resources, with level buttons that progress enables and
 * two sliders tied to scrollbars. OnEnable refreshes which buttons can be used and, the first
 * time, loads the walkthrough for the current level. ShowWalkthrough unloads the previous
 * walkthrough asset before loading the next, so this panel holds at most one at a time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GuidesPanel : MonoBehaviour
    {
        [SerializeField]
        private Text _levelNumberText;
        [SerializeField]
        private Image _levelScreenshot;
        [SerializeField]
        private Text _walkthroughText;
        [SerializeField]
        private Slider _buttonsSlider;
        [SerializeField]
        private Slider _textSlider;
        [SerializeField]
        private Scrollbar _buttonsScrollbar;
        [SerializeField]
        private Scrollbar _textScrollbar;

        [SerializeField]
        Transform ButtonsTransform;

        private TextReplaceController _textReplaceController;
        private GameController _gc;

        private WalkthroughItem _lastLoadedWalkthroughItem;

        private void Awake()
        {
            _gc = GameController.Instance;
            _textReplaceController = _gc.GetTextReplaceController();
            _buttonsSlider.onValueChanged.AddListener(OnButtonsSliderChanged);
            _textSlider.onValueChanged.AddListener(OnTextSliderChanged);
            _buttonsScrollbar.onValueChanged.AddListener(OnButtonsScrollbarChanged);
        }

        private void Init()
        {
            Button[] buttons = ButtonsTransform.GetComponentsInChildren<Button>(true);
            var levelUnlockers = new System.Collections.Generic.Dictionary<int, int>
            {
                {6, 61}, {11, 62}, {16, 63}, {21, 64}, {26, 65}, {31, 66}, {36, 67}, {41, 68}, {51, 69}, {56, 70}
            };
            // Covers the first 60 buttons. Button i is usable when i is 0, when GetLevelStats(i)
            // has a Medal above zero, or when map cheats are on.
            for (int i = 0; i < 60; i++)
            {
                bool isLevelUnlocked = i == 0 || _gc.Profile.GetLevelStats(i).Medal > 0 || _gc.IsMapCheats;
                buttons[i].interactable = isLevelUnlocked;
                // Extra buttons follow their key level: at i 5, key 6 maps to 61, so button 60
                // gets button 5's state; this needs at least 70 buttons.
                if (levelUnlockers.ContainsKey(i + 1))
                {
                    buttons[levelUnlockers[i + 1] - 1].interactable = isLevelUnlocked;
                }
            }
        }

        public void ShowWalkthrough(int lvlNum)
        {
            // Unloads the walkthrough asset loaded before, if any, before a new one replaces it.
            OnDestroy();
            _lastLoadedWalkthroughItem = Resources.Load($"Walkthroughs/Level_{lvlNum}") as WalkthroughItem;
            // Puts the text slider at its end, and the slider's listener passes this on to the
            // text scrollbar.
            _textSlider.normalizedValue = 1f;
            _levelScreenshot.sprite = _lastLoadedWalkthroughItem.LevelScreenshot;
            _levelNumberText.text = _textReplaceController.GetLevelNameText(_lastLoadedWalkthroughItem.LevelNumber);
            _walkthroughText.text = _lastLoadedWalkthroughItem.GetWalkthroughText();
        }

        private void OnEnable()
        {
            Init();
            // Re-enabling keeps the last walkthrough shown; only the first enable picks the
            // current level, never below 1.
            if (_lastLoadedWalkthroughItem != null)
            {
                return;
            }
            int lvl = Mathf.Max(GameController.Instance.CurrentLevelNumber, 1);
            ShowWalkthrough(lvl);
            _buttonsSlider.value = lvl;
            // Scrolls the button list to match the slider's position for that level.
            _buttonsScrollbar.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = _buttonsSlider.normalizedValue;
            _textSlider.normalizedValue = 1f;
        }

        private void OnDestroy()
        {
            if (_lastLoadedWalkthroughItem != null)
            {
                Resources.UnloadAsset(_lastLoadedWalkthroughItem); 
                _lastLoadedWalkthroughItem = null;
            }
        }

        private void OnButtonsSliderChanged(float value)
        {
            _buttonsScrollbar.value = _buttonsSlider.normalizedValue;
        }

        private void OnTextSliderChanged(float value)
        {
            _textScrollbar.value = _textSlider.normalizedValue;
        }

        private void OnButtonsScrollbarChanged(float value)
        {
            // Scales the 0 to 1 scrollbar value by the slider's range width: min 1, max 60 and 0.5
            // give 29.5.
            float sliderValue = value * (_buttonsSlider.maxValue - _buttonsSlider.minValue);
            // SetValueWithoutNotify keeps the slider's listener from writing back to the
            // scrollbar.
            _buttonsSlider.SetValueWithoutNotify(sliderValue);
        }
    }
}
