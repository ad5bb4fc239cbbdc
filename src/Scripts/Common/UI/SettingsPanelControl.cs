/*
 * Keeps the settings controls and the profile in sync. LoadSettings copies stored values into the
 * controls each time the panel is enabled. ApplySettings writes them back, updates the sound
 * volumes and the cursor, and hides every tutorial hint when hints are turned off. The full-screen
 * toggle follows Screen.fullScreen every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class SettingsPanelControl : MonoBehaviour
	{
		public Slider SoundSlider;
		public Slider MusicSlider;
		public Toggle CursorButton;
		public Toggle FullScreenButton;
		public Toggle HintsButton;

		private GameController _gameController;
		private CSoundManager _soundManager;
		private bool _isChangeVideoMode;
		/// <summary>
		/// ApplySettings returns early while LoadSettings fills the controls, so value-change
		/// callbacks raised during loading do not write partial values back.
		/// </summary>
		private bool _preventOnValueChangedCall;
		
		private void Awake()
		{
			_gameController = GameController.Instance;
			_soundManager = _gameController.GetSoundManager();
		}

		private void OnEnable()
		{
			LoadSettings();
			FullScreenButton.interactable = _gameController.Profile.CommonGameData.IsWindowModeAllowed;
		}

		private void Update()
		{
    		// While this flag is false, any ChangeVideoMode call caused by syncing the toggle
    		// returns early, so only user clicks flip the mode.
    		_isChangeVideoMode = false;
			FullScreenButton.isOn = Screen.fullScreen;
    		_isChangeVideoMode = true;
		}

		public void LoadSettings()
		{
			_preventOnValueChangedCall = true;
			SoundSlider.value = _gameController.Profile.SoundVolume;
			MusicSlider.value = _gameController.Profile.MusicVolume;
			CursorButton.isOn = _gameController.Profile.IsSystemCursor;
			HintsButton.isOn = _gameController.Profile.IsHintsEnabled;
			_preventOnValueChangedCall = false;
		}

		public void ApplySettings()
		{
			if (_preventOnValueChangedCall)
				return;
			_gameController.Profile.SoundVolume = SoundSlider.value;
			_gameController.Profile.MusicVolume = MusicSlider.value;
			_gameController.Profile.IsSystemCursor = CursorButton.isOn;
			_gameController.Profile.IsHintsEnabled = HintsButton.isOn;
			_soundManager.SetMusicVolume(_gameController.Profile.MusicVolume);
			_soundManager.SetSoundVolume(_gameController.Profile.SoundVolume);
			_gameController.SetDefaultCursor();
			// Hints already on screen are hidden immediately.
			if (HintsButton.isOn == false)
				AllHintOff();
		}

		public void PlayExampleSound()
		{
			var audioSource = gameObject.GetComponent<AudioSource>();
			if (audioSource.isPlaying == false)
				audioSource.Play();
		}

		public void ChangeVideoMode()
		{
			if (_isChangeVideoMode == false) return;
			Screen.fullScreen = !Screen.fullScreen;
		}

		private void AllHintOff()
		{
			var hints = FindObjectsOfType<CTutorialHint>();
			foreach(var hint in hints)
			    hint.Hide();
		}
	}
}
