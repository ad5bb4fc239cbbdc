/*
 * Drives the profile screens. ProfileNameButton shows a welcome text with the current profile
 * name. ProfilePlayerName is one slot in the list of profiles. ProfilesPanel refills those slots
 * from the profile manager each time its Panel opens, first dropping profiles that fail
 * CheckProfile. It then handles creating, selecting, loading and deleting profiles, and opens a
 * create panel, a message panel or the game mode panel as needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
    public class ProfileNameButton : MonoBehaviour
    {
        public Panel ProfilePanel;
        
        private Text _text;
        private CProfileManager _profileManager;
        private TextReplaceController _textReplaceController;

        private void Awake()
        {
            _text = GetComponentInChildren<Text>();
            _textReplaceController = GameController.Instance.GetTextReplaceController();
            _profileManager = GameController.Instance.GetProfileManager();
            // The listener keeps the text current, and Start covers a profile that was already
            // loaded before the subscription.
            _profileManager.OnUserProfileChanged.AddListener(OnUserProfileChanged);
            
            // Panel.Open does nothing unless this panel's parent is the current panel.
            ProfilePanel.Open();
        }

        private void Start()
        {
            if (_profileManager.IsProfileLoaded)
                OnUserProfileChanged();
        }

        private void OnDestroy()
        {
            _profileManager.OnUserProfileChanged.RemoveListener(OnUserProfileChanged);
        }

        private void OnUserProfileChanged()
        {
            _text.text = _textReplaceController.GetTextWithParameter<string>(
                "MainMenu_WelcomeTxt", _profileManager.CurrentProfileName);
        }
    }
    
    public class ProfilePlayerName : MonoBehaviour
    {
        [SerializeField] private Image _selection;
        private Text _text;
        private Button _button;
        
        /// <summary>
        /// Lazy getters let the setter work even if it runs before Awake has cached the components.
        /// Passing true also finds a Text on an inactive child.
        /// </summary>
        private Text Text => _text ?? (_text = GetComponentInChildren<Text>(true));
        private Button Button => _button ?? (_button = GetComponent<Button>());
        public Button.ButtonClickedEvent OnClicked => _button.onClick;
        public string ProfileName
        {
            get => _text.text;
            set
            {
                // Interactability follows whether the name is empty; ReloadPanelData then sets it
                // explicitly right after assigning the name.
                Button.interactable = string.IsNullOrEmpty(value);
                Text.text = value;
            }
        }

        public void SetInteractable(bool isInteractable)
        {
            _button.interactable = isInteractable;
        }

        public void SetSelected(bool isSelected)
        {
            _selection.gameObject.SetActive(isSelected);
        }
        
        private void Awake()
        {
            _button = GetComponent<Button>();
            _text = GetComponentInChildren<Text>(true);
        }
    }
    
    public class ProfilesPanel : MonoBehaviour
    {
        public Panel CreateProfilePanel;
        public Panel GameModePanel;
        public Button CreatePanelCancelButton;
        public Button CreatePanelOkButton;
        public Button DeleteButton;
        public Button CreateButton;
        public Button ClosePanelButton;
        public Panel MessagePanel;
        public InputField InputField;
        public Text MessageField;

        /// <summary>
        /// CreateNewProfile refuses once this many names exist.
        /// </summary>
        private const int MaxProfilesCount = 6;
        private List<ProfilePlayerName> ProfileNameButtons;
        private Panel _self;
        private CProfileManager _profileManager;
        private TextReplaceController _textReplaceController;
        private string _userNameAcceptedChars;
        private ProfilePlayerName _selectedProfile;

        private void Awake()
        {
            _profileManager = GameController.Instance.GetProfileManager();
            _textReplaceController = GameController.Instance.GetTextReplaceController();
            _self = GetComponent<Panel>();
            _userNameAcceptedChars = _textReplaceController.GetTextByKey("UserNameAcceptedChars");
            InputField.onValidateInput += OnValidateInput;
            InputField.onValueChanged.AddListener(OnTextChange);
            // Slots are collected once, in hierarchy order; slot i shows profile name i. Inactive
            // children are not included.
            ProfileNameButtons = GetComponentsInChildren<ProfilePlayerName>().ToList();
            // The reload runs on every open, including when a child panel closes and reopens this
            // one.
            _self.OnPanelOpened.AddListener(ReloadPanelData);
        }

        private void Start()
        {
            if (_profileManager.IsProfileLoaded)
            {
                // A loaded profile means there is nothing to pick at startup.
                _self.Close();
                return;
            }
        }

        private void ReloadPanelData()
        {
            // Broken profiles are collected into a separate list before deletion, so their names
            // are still available for the error message at the end.
            var deletedProfiles = _profileManager.CommonGameData.ProfileNames.FindAll(
                profileName => !_profileManager.CheckProfile(profileName));
            deletedProfiles.ForEach(profileName => _profileManager.DeleteProfile(profileName));
            var availableProfiles = _profileManager.CommonGameData.ProfileNames;
            foreach (var (button, index) in ProfileNameButtons.Select((b, i) => (b, i)))
            {
                // Reloads happen repeatedly, so old click handlers are removed first; otherwise a
                // slot opened three times would call SetProfileSelected three times.
                button.OnClicked.RemoveAllListeners();
                button.SetSelected(false);
                if (index >= availableProfiles.Count)
                {
                    button.ProfileName = "";
                    button.SetInteractable(false);
                }
                else
                {
                    button.ProfileName = availableProfiles[index];
                    button.SetInteractable(true);
                    button.OnClicked.AddListener(() => SetProfileSelected(button));
                }
            }
            // Selection runs after the slots are filled because it looks slots up by name.
            SelectActiveProfile();
            SetButtonsAvailability();
            InputField.text = "";
            // A deletion message takes priority over the create panel. If profiles "A" and "B"
            // both fail their check, the message parameter is "A,B" and the create panel is not
            // opened.
            if (deletedProfiles.Count > 0)
                ActivateMessagePanel("ErrorSaveGameMessageSeveral", String.Join(",", deletedProfiles));
            else if (_profileManager.CommonGameData.ProfileNames.Count == 0)
                ActivateCreatePanel(true);
        }

        /// <summary>
        /// A lowercase l is turned into an uppercase I, and the result is kept only if it appears
        /// in the accepted-character text. Returning '\0' makes the InputField drop the character.
        /// </summary>
        private char OnValidateInput(string input, int charIndex, char addedChar)
        {
            if (addedChar == 'l')
                addedChar = 'I';
            return _userNameAcceptedChars.IndexOf(addedChar) < 0 ? '\0' : addedChar;
        }

        private void SetButtonsAvailability()
        {
            // Create is available while at least one slot is empty; with all six slots filled it
            // is disabled.
            CreateButton.interactable = ProfileNameButtons.Any(b => string.IsNullOrEmpty(b.ProfileName));
            DeleteButton.interactable = _selectedProfile != null;
            ClosePanelButton.interactable = _profileManager.IsProfileLoaded;
            // Without a loaded profile, Escape cannot close the panel, so the user must load or
            // create a profile.
            _self.IsIgnoreEsc = !_profileManager.IsProfileLoaded;
        }

        private void SetProfileSelected(ProfilePlayerName profileNameObject)
        {
            _selectedProfile?.SetSelected(false);
            _selectedProfile = profileNameObject;
            _selectedProfile.SetSelected(true);
            SetButtonsAvailability();
        }

        public void ActivateCreatePanel(bool isActivate)
        {
            if (!isActivate)
            {
                CreateProfilePanel.IsIgnoreEsc = false;
                InputField.text = "";
                CreateProfilePanel.Close();
                return;
            }
            // OK is disabled first; assigning the default name below fires onValueChanged, so
            // OnTextChange recomputes OK from that name.
            CreateProfilePanel.Open();
            CreatePanelOkButton.interactable = false;
            InputField.ActivateInputField();
            InputField.text = _textReplaceController.GetTextByKey("default_profile");
            var profilesCreated = _profileManager.CommonGameData.ProfileNames.Count > 0;
            // With no profiles yet, the create panel cannot be cancelled or escaped.
            CreatePanelCancelButton.interactable = profilesCreated;
            CreateProfilePanel.IsIgnoreEsc = !profilesCreated;
        }

        public void OnTextChange(string value)
        {
            // The comparison ignores case, so "player" counts as taken when "Player" exists.
            var isTaken = _profileManager.CommonGameData.ProfileNames.Find(
                profileName => string.Equals(profileName, value, StringComparison.OrdinalIgnoreCase)) != null;
            CreatePanelOkButton.interactable = value.Length > 0 && isTaken == false;
        }

        public void CreateNewProfile()
        {
            // These checks repeat the OK-button rules because the method can be called while OK's
            // state is stale.
            if (InputField.text.Length == 0 || _profileManager.CommonGameData.ProfileNames.Count >= MaxProfilesCount)
                return;
            var isTaken = _profileManager.CommonGameData.ProfileNames.Find(
                profileName => string.Equals(profileName, InputField.text, StringComparison.OrdinalIgnoreCase)) != null;
            if (isTaken)
            {
                ActivateMessagePanel("ErrorProfileTaken");
                return;
            }
            var newProfileCreated = _profileManager.CreateProfile(InputField.text);
            // The create panel is closed whether creation succeeded or not.
            ActivateCreatePanel(false);
            if (newProfileCreated)
            {
                // Closing this panel first lets its parent become current again.
                // GameModePanel.Open succeeds only if GameModePanel's own parent is current.
                _self.Close();
                GameModePanel.Open();
            }
            else
            {
                _self.Close();
                // A reload is called directly because closing this panel does not fire its own
                // OnPanelOpened.
                ReloadPanelData();
                ActivateMessagePanel("ErrorProfileCreation");
            }
        }

        public void ActivateSelectedProfile()
        {
            if (_selectedProfile == null)
                return;
            // Choosing the profile that is already loaded just closes the panel.
            if (_profileManager.IsProfileLoaded && _selectedProfile.ProfileName == _profileManager.CurrentProfileName)
            {
                _self.Close();
                return;
            }
            var isSuccessfulLoad = TryLoadProfile(_selectedProfile.ProfileName);
            if (isSuccessfulLoad == false)
            {
                // The message is shown before the broken profile is deleted; the reload triggered
                // by the deletion may replace the text if it finds other broken profiles.
                ActivateMessagePanel("ErrorSaveGameMessageSingle", _selectedProfile.ProfileName);
                DeleteSelectedProfile();
            }
            else
                _self.Close();
        }
        
        public void DeleteSelectedProfile()
        {
            // This expects a selected slot; DeleteButton is interactable only while one exists.
            _profileManager.DeleteProfile(_selectedProfile.ProfileName);            
            ReloadPanelData();
        }

        private void SelectActiveProfile()
        {
            if (_profileManager.IsProfileLoaded)
                SetProfileSelected(ProfileNameButtons.Find(b => b.ProfileName == _profileManager.CurrentProfileName));
            else
                _selectedProfile = null;
        }

        private void ActivateMessagePanel(string message, string param = "")
        {
            MessagePanel.Open();
            // An empty parameter selects a plain key lookup; otherwise the parameter is inserted
            // into the text.
            MessageField.text = param == "" 
                ? _textReplaceController.GetTextByKey(message)
                : _textReplaceController.GetTextWithParameter(message, param);
        }

        private bool TryLoadProfile(string profileName)
        {
            var loadResult = _profileManager.LoadProfile(profileName);
            // The cursor is reset after every load attempt, whether it succeeded or failed.
            GameController.Instance.SetDefaultCursor();
            return loadResult == READ_PROFILE_RESULT.READ_SUCCESS;
        }
    }
}
