/*
 * Keeps player profiles as BinaryFormatter files in the application data folder. common.dat holds
 * the profile name list, the last used profile and the screen settings; each profile is stored in
 * a file named after it plus .dat. CProfileManager loads the common data and the last used profile
 * on construction. It saves the current profile whenever that profile is replaced and on every
 * scene load. It exposes scores, bonuses, level statistics, flags and awards for the current
 * difficulty, each kept in one of three ProfileData entries chosen by CurrentDifficulty. Most
 * per-profile accessors dereference the current profile directly and need one to be loaded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Path = System.IO.Path;
using File = System.IO.File;
using FileMode = System.IO.FileMode;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace game
{
	[Serializable]
	public class StringToIntDict : SerializableDictionary<string, int>
	{
		public StringToIntDict() {}
		/// <summary>
		/// The protected constructors taking SerializationInfo pass the deserialization data to the
		/// base dictionary, so BinaryFormatter can rebuild these subclasses.
		/// </summary>
		protected StringToIntDict(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	[Serializable]
	public class IntToIntDict : SerializableDictionary<int, int>
	{
		/// <summary>
		/// Int-keyed dictionaries use IntEqualityComparer, which compares keys directly and hashes
		/// each int to itself.
		/// </summary>
		public IntToIntDict() : base(new IntEqualityComparer()) {}
		protected IntToIntDict(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
	[Serializable]
	public class IntToLevelStatisticsDict : SerializableDictionary<int, LevelStatistics> 
	{
		public IntToLevelStatisticsDict() : base(new IntEqualityComparer())
		{
		}
		protected IntToLevelStatisticsDict(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	[Serializable]
	public class CommonGameData
	{
		public string              LastUsedProfile;
		public List<string>        ProfileNames = new List<string>();
		public bool IsFullScreen = true;
		public bool IsWindowModeAllowed = true;
	}

	[Serializable]
	public class LevelStatistics
	{
		public int   Medal;
		public int   CompleteCount;
		public float LastCompleteTime;
		public float BestCompleteTime;
		public int   LastScore;
		public int   BestScore;
		public int   LevelNumber;
	    public int   Counter1; 

		public LevelStatistics()
		{}
		public LevelStatistics(int levelNumber)
		{
			LevelNumber = levelNumber;
		}
	}
	[Serializable]
	public class PlayerProfileData
	{
		public string Name;
		public DIFFICULTY_NAMES CurrentDifficulty;
		public bool IsSystemCursor;
		/// <summary>
		/// Indexes ProfileData by the difficulty's numeric value, so the difficulty must map to 0,
		/// 1 or 2 to match the three entries created below.
		/// </summary>
		public ProfileData Current => ProfileData[(int) CurrentDifficulty];
		public float SoundVolume = 1f;
		public float MusicVolume = 1f;
		public bool IsShowHint = true;
		public ProfileData[] ProfileData = 
		           {new ProfileData(), new ProfileData(), new ProfileData()}; 
	}
	[Serializable]
	public class ProfileData
	{
		public int                     TotalScore;
		public int                     BonusesLevel;
		public StringToIntDict         Flags              = new StringToIntDict();
        public IntToIntDict            AwardsData         = new IntToIntDict();
        public IntToIntDict            AwardsCollectableData         = new IntToIntDict();
        /// <summary>
        /// Maps level number to statistics; UpdateTotalScore sums BestScore over these entries.
        /// </summary>
        public IntToLevelStatisticsDict LevelsStats       = new IntToLevelStatisticsDict();
		public IntToIntDict            Bonuses            = new IntToIntDict();
	}
	[Serializable]
	class IntEqualityComparer : IEqualityComparer<int>
	{
		public bool Equals(int i1, int i2)
		{
			return i1 == i2;
		}

		public int GetHashCode(int i)
		{
			return i;
		}
	}
	
	public class CProfileManager : IPlayerProfile
	{
		/// <summary>
		/// Score thresholds for successive bonuses: index n is the score that must be exceeded to
		/// unlock bonus n + 1. Collector mode uses a separate list, and both lists have nine
		/// entries.
		/// </summary>
		private readonly List<int> _ceBonusLevels = new List<int>
			{30000, 120000, 250000, 400000, 550000, 750000, 1000000, 1250000, 1500000};
		private readonly List<int> _seBonusLevels = new List<int>
			{25500, 102000, 212500, 340000, 467500, 637500, 850000, 1062500, 1275000};

		public List<int> ScorePointsLevels =>
			GameController.Instance.IsCollectorMode ? _ceBonusLevels : _seBonusLevels;

		public CommonGameData CommonGameData { get; private set; }

		public string CurrentProfileName => CurrentProfile?.Name ?? "";

		public int BonusLevel => CurrentProfile?.Current.BonusesLevel ?? 0;

		public int TotalScore => CurrentProfile?.Current.TotalScore ?? 0;

		public bool IsProfileLoaded => CurrentProfile != null;

		private PlayerProfileData CurrentProfile
		{
			get => _currentProfile;
			// Setting always saves the outgoing profile first, even when the same object is
			// reassigned. A new non-null profile becomes LastUsedProfile and raises
			// OnUserProfileChanged, while setting null raises nothing. LastUsedProfile reaches
			// disk only through SaveCommonData.
			set
			{
				if (_currentProfile != null)
					SaveCurrentProfile();

				if (_currentProfile != value)
				{
					_currentProfile = value;
					if (_currentProfile != null)
					{
						CommonGameData.LastUsedProfile = value.Name;
						OnUserProfileChanged.Invoke();
					}
				}
			}
		}

		public UnityEvent OnUserProfileChanged = new UnityEvent();
		public UnityEvent OnUserDifficultyChanged = new UnityEvent();

		private PlayerProfileData _currentProfile;

		private static string RandomString(int length)
		{
			return new string(Enumerable.Repeat
				("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
				.Select(s => s[UnityEngine.Random.Range(0, "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".Length - 1)]).ToArray());
		}

		/// <summary>
		/// Subscribing to sceneLoaded makes every scene load save the current profile. Common data
		/// must load before the last used profile, because LoadProfile checks its name list.
		/// </summary>
		public CProfileManager()
		{
			SceneManager.sceneLoaded += OnSceneLoadedHandler;
			LoadCommonData();
			string profileName = CommonGameData.LastUsedProfile;
			if (!string.IsNullOrEmpty(profileName))
				LoadProfile(profileName);
		}

		public void SetDifficulty(DIFFICULTY_NAMES difficulty)
		{
			// Raises OnUserDifficultyChanged only when the value actually changes; a profile must
			// be loaded.
			if (CurrentProfile.CurrentDifficulty == difficulty)
				return;
			CurrentProfile.CurrentDifficulty = difficulty;
			OnUserDifficultyChanged.Invoke();
		}

		public void SaveCommonData()
		{
			string     path       = Path.Combine(GameController.Instance.AppDataPath, "common.dat");
			var binaryFormatter = new BinaryFormatter();
			// FileMode.Create truncates any existing common.dat before writing.
			using (var fileStream = File.Open(path, FileMode.Create))
			{
				binaryFormatter.Serialize(fileStream, CommonGameData);
			}
		}

		/// <summary>
		/// Writes the profile to its .dat file, replacing any older one. Failures are logged and
		/// returned as false, not thrown.
		/// </summary>
		public bool SaveCurrentProfile()
		{
			if (CurrentProfile == null)
			{
				Debug.LogError("Trying to save current profile, but it is null.");
				return false;
			}

			try
			{
				string fileName = CurrentProfile.Name + ".dat";
				string path     = Path.Combine(GameController.Instance.AppDataPath, fileName);
				var    binaryFormatter = new BinaryFormatter();
				using (var fileStream = File.Open(path, FileMode.Create))
				{
					binaryFormatter.Serialize(fileStream, CurrentProfile);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Like LoadProfile, but only test-reads the file and leaves the current profile unchanged.
		/// It returns true when the name is listed, the file exists and the file deserializes.
		/// </summary>
		public bool CheckProfile(string profileName)
		{
			if (!CommonGameData.ProfileNames.Contains(profileName))
			{
				Debug.LogError("Trying to check profile with a name '" + profileName + "', but name not found.");
				return false;
			}

			string fileName = profileName + ".dat";
			string path     = Path.Combine(GameController.Instance.AppDataPath, fileName);

			if (!File.Exists(path))
			{
				Debug.LogError(
					"Trying to check profile with a name '" + profileName + "', but .dat file does not exists.");
				return false;
			}

			try
			{
				using (var fileStream = File.Open(path, FileMode.Open))
				{
					var _ = (PlayerProfileData) new BinaryFormatter().Deserialize(fileStream);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("Error occured: {0}, while trying to load profile with the name '{1}'.", e,
					profileName));
				return false;
			}

			return true;
		}

		public READ_PROFILE_RESULT LoadProfile(string profileName)
		{
			if (!CommonGameData.ProfileNames.Contains(profileName))
			{
				Debug.LogError("Trying to load profile with a name '" + profileName + "', but name not found.");
				return READ_PROFILE_RESULT.HASH_NOT_FOUND;
			}

			string fileName = profileName + ".dat";
			string path     = Path.Combine(GameController.Instance.AppDataPath, fileName);
			if (!File.Exists(path))
			{
				Debug.LogError("Trying to load profile with a name '" + profileName + "', but it does not exists.");
				return READ_PROFILE_RESULT.FILE_NOT_FOUND;
			}

			try
			{
				var binaryFormatter = new BinaryFormatter();
				using (var fileStream = File.Open(path, FileMode.Open))
				{
					// Assigning through the CurrentProfile setter saves the previous profile and
					// raises OnUserProfileChanged.
					CurrentProfile = (PlayerProfileData) binaryFormatter.Deserialize(fileStream);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(string.Format("Error occured: {0}, while trying to load profile with the name '{1}'.", e,
					profileName));
				// A read or deserialization failure is also reported as FILE_NOT_FOUND.
				return READ_PROFILE_RESULT.FILE_NOT_FOUND;
			}

			return READ_PROFILE_RESULT.READ_SUCCESS;
		}

		public void DeleteProfile(string profileName)
		{
			if (!CommonGameData.ProfileNames.Contains(profileName))
			{
				Debug.LogError("Trying to remove profile with a name '" + profileName + "', but it does not exists.");
				return;
			}

			// Clearing the backing field instead of the property skips save-on-replace, so the
			// deleted profile is not written back and no change event fires.
			if (IsProfileLoaded && CurrentProfileName == profileName)
				_currentProfile = null;
			if (CommonGameData.LastUsedProfile == profileName)
				CommonGameData.LastUsedProfile = null;

			string fileName = profileName + ".dat";
			string path     = Path.Combine(GameController.Instance.AppDataPath, fileName);
			if (File.Exists(path))
			{
				try
				{
					File.Delete(path);
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to delete damaged profile. error: " + e.Message);
				}
			}
			else
			{
				Debug.LogWarning("Trying to delete profile with a name '" + profileName + "', but it does not exists.");
			}

			// The name is removed and common.dat rewritten even when the file was missing or could
			// not be deleted.
			CommonGameData.ProfileNames.Remove(profileName);
			SaveCommonData();
		}

		public bool CreateProfile(string profileName)
		{
			if (CommonGameData.ProfileNames.Contains(profileName))
			{
				Debug.LogError("Trying to create profile with a name '" + profileName + "' already exists.");
				return false;
			}

			// The setter saves any previous profile before this one replaces it. The name joins
			// the list only after the new file has been written.
			CurrentProfile = new PlayerProfileData {Name = profileName};

			if (!SaveCurrentProfile())
			{
				// After a failed write, no profile is current.
				CurrentProfile = null;
				return false;
			}

			CommonGameData.ProfileNames.Add(profileName);
			SaveCommonData();
			return true;
		}

		public string Name => _currentProfile.Name;
        
		public DIFFICULTY_NAMES Difficulty => _currentProfile.CurrentDifficulty;

		/// <summary>
		/// Each bonus type counts once: a type already set to 1 returns without raising
		/// BonusesLevel. When the level reaches the threshold count of nine, the ALL_BONUSES award
		/// is completed.
		/// </summary>
		public void ActivateBonus(BonusTypes type)
		{
			if (_currentProfile.Current.Bonuses.ContainsKey((int) type) &&
			    _currentProfile.Current.Bonuses[(int) type] == 1)
				return;
			_currentProfile.Current.Bonuses[(int) type] = 1;
			_currentProfile.Current.BonusesLevel++;
			if (_currentProfile.Current.BonusesLevel == ScorePointsLevels.Count)
				GameController.Instance.GetAwardsController().SetAwardCompleted(AwardType.ALL_BONUSES);
		}

		/// <summary>
		/// True when another bonus remains and TotalScore is strictly above its threshold. With the
		/// non-collector list and BonusesLevel 0, a score of 30000 beats 25500 and returns true,
		/// while exactly 25500 does not.
		/// </summary>
		public bool HasPendingBonus()
		{
			if (ScorePointsLevels.Count > CurrentProfile.Current.BonusesLevel)
			{
				if (CurrentProfile.Current.TotalScore >
				    ScorePointsLevels[CurrentProfile.Current.BonusesLevel])
				{
					return true;
				}
			}

			return false;
		}

		public bool IsBonusActive(BonusTypes type)
		{
			return _currentProfile.Current.Bonuses.ContainsKey((int) type) &&
			       _currentProfile.Current.Bonuses[(int) type] == 1;
		}

		/// <summary>
		/// Replaces the level's stored stats and recomputes TotalScore; for example, best scores of
		/// 100 and 250 across two levels give 350.
		/// </summary>
		public void SetLevelStats(int levelNumber, LevelStatistics stats)
		{
			_currentProfile.Current.LevelsStats[levelNumber] = stats;
			UpdateTotalScore();
		}

		private void UpdateTotalScore()
		{
			int total = 0;
			foreach (int levelNumber in _currentProfile.Current.LevelsStats.Keys)
			{
				total +=  _currentProfile.Current.LevelsStats[levelNumber].BestScore;
			}

			CurrentProfile.Current.TotalScore = total;
            
		}

		/// <summary>
		/// With no profile or no stored entry, a fresh LevelStatistics with only LevelNumber set is
		/// returned and not stored.
		/// </summary>
		public LevelStatistics GetLevelStats(int levelNumber)
		{
			if (_currentProfile != null && _currentProfile.Current.LevelsStats.ContainsKey(levelNumber))
				return _currentProfile.Current.LevelsStats[levelNumber];
			return new LevelStatistics(levelNumber);
		}

		public List<LevelStatistics> GetAllLevelStats()
		{
			return _currentProfile.Current.LevelsStats.Values.ToList();
		}

		public bool IsHintsEnabled
		{
			get => _currentProfile.IsShowHint;
			set => _currentProfile.IsShowHint = value;
		}

		public bool IsSystemCursor
		{
			// These getters fall back to defaults when no profile is loaded, but the setters
			// require one.
			get => _currentProfile?.IsSystemCursor ?? false;
			set => _currentProfile.IsSystemCursor = value;
		}

		public float SoundVolume
		{
			get { return _currentProfile?.SoundVolume ?? 1f; }
			set { _currentProfile.SoundVolume = value; }
		}

		public float MusicVolume
		{
			get { return _currentProfile?.MusicVolume ?? 1f; }
			set { _currentProfile.MusicVolume = value; }
		}

		public bool IsCartoonShown(string cartoonName)
		{
			return HasFlag(cartoonName);
		}

		/// <summary>
		/// Flags and integer parameters share one dictionary, and SetFlag stores 1. Any stored key
		/// counts as a flag, even a parameter set to 0.
		/// </summary>
		public bool HasFlag(string flagName)
		{
			return _currentProfile.Current.Flags.ContainsKey(flagName);
		}

		public void SetFlag(string flagName)
		{
			_currentProfile.Current.Flags[flagName] = 1;
		}

		public void SetIntParam(string paramName, int val = 0)
		{
			_currentProfile.Current.Flags[paramName] = val;
		}

		public int GetIntParam(string paramName)
		{
			if (!_currentProfile.Current.Flags.ContainsKey(paramName))
				return 0;

			return _currentProfile.Current.Flags[paramName];
		}

		public int GetCollectable(AwardCollectableType type)
		{
            if (!_currentProfile.Current.AwardsCollectableData.ContainsKey((int)type))
	            return 0;

			return _currentProfile.Current.AwardsCollectableData[(int) type];
		}

		public void AddCollectable(AwardCollectableType type, int count)
		{
			if (!_currentProfile.Current.AwardsCollectableData.ContainsKey((int) type))
				_currentProfile.Current.AwardsCollectableData[(int) type] = count;
			else
				_currentProfile.Current.AwardsCollectableData[(int) type] += count;
		}

		public void SetCollectable(AwardCollectableType type, int count)
		{
			_currentProfile.Current.AwardsCollectableData[(int) type] = count;
		}

		public bool IsAwardCompleted(AwardType type)
		{
			return _currentProfile.Current.AwardsData.ContainsKey((int) type) &&
			       _currentProfile.Current.AwardsData[(int) type] == 1;
		}

		public void SetAwardCompleted(AwardType type)
		{
			int typeInt = (int) type;
			if (!_currentProfile.Current.AwardsData.ContainsKey(typeInt) ||
			    _currentProfile.Current.AwardsData[typeInt] != 1)
				_currentProfile.Current.AwardsData[typeInt] = 1;
		}

		private void OnSceneLoadedHandler(Scene scene, LoadSceneMode mode)
		{
			if (_currentProfile != null)
				SaveCurrentProfile();
		}

		private void LoadCommonData()
		{
			string path = Path.Combine(GameController.Instance.AppDataPath, "common.dat");
			// A missing or unreadable common.dat yields fresh defaults: no profiles, full screen
			// on and window mode allowed.
			if (!File.Exists(path))
			{
				CommonGameData = new CommonGameData();
			}
			else
			{
				var binaryFormatter = new BinaryFormatter();
				try
				{
					using (var fileStream = File.Open(path, FileMode.Open))
					{
						CommonGameData = (CommonGameData) binaryFormatter.Deserialize(fileStream);
					}
				}
				catch (Exception e)
				{
					Debug.LogError(string.Format("Error occured: {0}, while trying to load the common data.", e));
					CommonGameData = new CommonGameData();
				}
			}
		}
	}
}
