/*
 * Detects the monitor's resolution at startup and switches between full screen and a smaller 16:9
 * window, storing the choice in the profile's CommonGameData. Start reads the saved full-screen
 * setting and runs CheckWindowHeight. That coroutine probes the desktop resolution, derives both
 * target sizes and applies one of them. LateUpdate waits for the coroutine's finished flag, then
 * reacts whenever the player toggles full screen. Window mode is used only when the computed
 * window is tall enough; otherwise SetWindowMode falls back to SetFullScreen.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace game
{
	public class CScreenResolutionController : MonoBehaviour 
	{
		public GameObject WarningPanelPrefab;
		private GameObject _warningPanel;
		private bool _isCurrentFullScreen = false;
		private Resolution _fullScreenResolution;
		private Resolution _lowResolution;
		private GameController _gameController;
		private CProfileManager _profileManager;
		public bool IsCheckWindowHeightCoroutineFinished;
		
		void Start () 
		{
			_gameController = GameController.Instance;
			_profileManager = _gameController.GetProfileManager();
			bool isFs = _profileManager.CommonGameData.IsFullScreen;
			StartCoroutine(CheckWindowHeight(isFs));
		}

		void SetFullScreen()
		{
			PlayerPrefs.SetInt("UnitySelectMonitor", 0);
			Screen.SetResolution(_fullScreenResolution.width, _fullScreenResolution.height, true);
			// Unity's stored full-screen preference is reset to 0 one frame later, as it also is
			// on destroy and on quit.
			StartCoroutine(PlayerPrefsSetFullscreenToFalse());
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		
		void SetWindowMode()
		{
			if (!_profileManager.CommonGameData.IsWindowModeAllowed)
			{
				SetFullScreen();
				return;
			}
			PlayerPrefs.SetInt("UnitySelectMonitor", 0);
			Screen.SetResolution(_lowResolution.width, _lowResolution.height, false);
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		void ShowWarningPanel()
		{
			if (_warningPanel == null)
			{
				_warningPanel = Instantiate(WarningPanelPrefab);
				_warningPanel.GetComponent<Canvas>().worldCamera = Camera.main;
				_gameController.GetTextReplaceController().SetPanelParameter(_warningPanel);
				return ;
			}
			_warningPanel.SetActive(true);
		}

		IEnumerator CheckWindowHeight(bool isFullScreen)
		{
			PlayerPrefs.SetInt("UnitySelectMonitor", 0);
			// The window is first shrunk to 320x240. The loop then polls Screen.currentResolution
			// at end of frame and again on the next frame, for up to 128 iterations, until a width
			// above 320 is seen, keeping the widest value.
			_fullScreenResolution = new Resolution {width = 320, height = 240};
			Screen.SetResolution(320, 240, false);
			for (int i = 0; i < 128 && _fullScreenResolution.width <= 320; i++)
			{
				yield return new WaitForEndOfFrame();
				if (_fullScreenResolution.width < Screen.currentResolution.width)
					_fullScreenResolution = Screen.currentResolution;
				yield return null;
				if (_fullScreenResolution.width < Screen.currentResolution.width)
					_fullScreenResolution = Screen.currentResolution;
			}

			if (_fullScreenResolution.width < 100 || _fullScreenResolution.height < 100)
			{
				Debug.Log("Lowest resolution:" + _fullScreenResolution.width + "X" + _fullScreenResolution.height);
				Application.Quit();
			}

			// A screen narrower than 4:3 gets its height cut, so 1280x1024 becomes 1280x960. A
			// screen wider than 16:9 gets its width cut, so 2560x1080 becomes 1920x1080.
			if (_fullScreenResolution.width * 3 < _fullScreenResolution.height * 4)
			{
				Debug.Log("Bad monitor (< 4/3):" + _fullScreenResolution.width + "X" + _fullScreenResolution.height);
				_fullScreenResolution.height = _fullScreenResolution.width * 3 / 4;
			}

			if (_fullScreenResolution.width * 9 > _fullScreenResolution.height * 16)
			{
				_fullScreenResolution.width = _fullScreenResolution.height * 16 / 9;
			}
			
			// The window is the largest whole 16:9 multiple within 1/12 of the height and 1/18 of
			// the width. For 1920x1080, min(90, 106) = 90 gives 1440x810, and 810 > 500 allows
			// window mode.
			int high = Screen.currentResolution.height / 12;
			int wide = Screen.currentResolution.width / 18;
			high = Mathf.Min(high, wide);
			_lowResolution = new Resolution {height = high * 9, width = high * 16};
			_profileManager.CommonGameData.IsWindowModeAllowed = _lowResolution.height > 500;	
			if (isFullScreen)
				SetFullScreen();
			else
				SetWindowMode();

			// LateUpdate ignores full-screen changes until this is set, so it cannot override the
			// mode just applied.
			IsCheckWindowHeightCoroutineFinished = true;

		}

		void OnDestroy()
		{
			PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
		}
		
		void OnApplicationQuit()
		{
			PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
		}

		IEnumerator PlayerPrefsSetFullscreenToFalse()
		{
			yield return null;
			PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
		}
		
		void LateUpdate()
		{
			if (!IsCheckWindowHeightCoroutineFinished)
				return;
			// Acts only when Screen.fullScreen changes: it stores the new state in the profile
			// data and reapplies the matching resolution.
			if (Screen.fullScreen == _isCurrentFullScreen)
				return ;
			_isCurrentFullScreen = Screen.fullScreen;
			_gameController.Profile.CommonGameData.IsFullScreen = _isCurrentFullScreen;
			if (_isCurrentFullScreen)
				SetFullScreen();
			else
				SetWindowMode ();
			
		}
	}
}
