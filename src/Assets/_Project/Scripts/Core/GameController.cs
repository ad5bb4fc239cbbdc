using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace game
{
    // The persistent object of the game: it lives through every scene and hands out the managers on it.
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Only the first controller to wake sets this; every later copy destroys itself.
        /// </summary>
        public static GameController Instance { get; private set; }

        [SerializeField] public GameControllerConfig Config = new GameControllerConfig();
        [SerializeField] private AwardsConfig _awardsConfig;
        [SerializeField] private bool _isMapCheats;
        [SerializeField] private bool _isGamePlayCheats;

        private CSceneManager _sceneManager;
        private CSoundManager _soundManager;
        private TextReplaceController _textReplaceController;
        private CAwardsController _awardsController;
        private CScreenResolutionController _screenResolutionController;
        private CProfileManager _profileManager;

        public IPlayerProfile Profile => _profileManager;

        public bool IsCollectorMode => Config.IsCollection;
        public bool IsMapCheats => _isMapCheats;
        public bool IsGamePlayCheats => _isGamePlayCheats;

        /// <summary>
        /// Without an awards config this is a new empty list on every read, so items added to it
        /// are not kept.
        /// </summary>
        public List<AwardInfo> AwardsConfig => _awardsConfig != null ? _awardsConfig.Awards : new List<AwardInfo>();

        public int CurrentLevelNumber => GetSceneManager().GetActiveLevelNumber();

        /// <summary>
        /// Each read creates the folder if it is missing.
        /// </summary>
        public string AppDataPath => GetFolder("Profiles");
        public string ImagesSavePath => GetFolder("Images");
        public string AudioSavePath => GetFolder("Music");

        private void Awake()
        {
            // A copy placed in another scene removes itself, so the first controller keeps its
            // managers and profile.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Only the kept instance reaches this, because a copy returns above.
            _profileManager = new CProfileManager();
        }

        // what the player set lives on to the next start
        private void OnApplicationQuit()
        {
            // Common data is always saved, but the profile only when one is loaded.
            _profileManager.SaveCommonData();
            if (_profileManager.IsProfileLoaded)
                _profileManager.SaveCurrentProfile();
        }

        // a folder of the player's data, with its separator at the end, as its callers read it
        private static string GetFolder(string name)
        {
            string path = Path.Combine(Application.persistentDataPath, name);
            // This does nothing when the folder already exists.
            Directory.CreateDirectory(path);
            // For example persistentDataPath + "/Profiles/", so callers append a file name
            // directly.
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The Unity bool test is also false for a destroyed component, which is then looked up
        /// again on this object.
        /// </summary>
        public CSceneManager GetSceneManager() => _sceneManager ? _sceneManager : _sceneManager = GetComponent<CSceneManager>();

        public CSoundManager GetSoundManager() => _soundManager ? _soundManager : _soundManager = GetComponent<CSoundManager>();

        public TextReplaceController GetTextReplaceController() =>
            _textReplaceController ? _textReplaceController : _textReplaceController = GetComponent<TextReplaceController>();

        public CAwardsController GetAwardsController() =>
            _awardsController ? _awardsController : _awardsController = GetComponent<CAwardsController>();

        public CScreenResolutionController GetScreenResolutionController() =>
            _screenResolutionController
                ? _screenResolutionController
                : _screenResolutionController = GetComponent<CScreenResolutionController>();

        public CProfileManager GetProfileManager() => _profileManager;

        /// <summary>
        /// Returns a new array, so changing it leaves the config as it was.
        /// </summary>
        public string[] GetLogosPaths() => Config.LogosPath.ToArray();

        public void SetDefaultCursor()
        {
            // A null texture gives back the system cursor.
            if (_profileManager.IsSystemCursor)
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            else
                SetCursor(Config.GameCursor, Vector2.zero);
        }

        public void SetCursor(Texture2D cursor, Vector2 hotspot)
        {
            Cursor.SetCursor(cursor, hotspot, CursorMode.Auto);
        }
    }
}
