/*
 * Defines VoidDelegate, the parameterless void delegate that IWorkerTarget keeps a list of, and
 * IPlayerProfile, the contract for per-player data: name, difficulty, score, settings,
 * string-keyed flags and integer parameters, collectables, awards, bonuses and per-level
 * statistics.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{ 
    public delegate void VoidDelegate();

    public interface IPlayerProfile
    {
        string Name { get; }
        DIFFICULTY_NAMES Difficulty { get; }

        int BonusLevel { get; }
        int TotalScore { get; }

        bool IsHintsEnabled { get; set; }
        bool IsSystemCursor { get; set; }

        float SoundVolume { get; set; }
        float MusicVolume { get; set; }

        CommonGameData CommonGameData { get; }

        bool IsCartoonShown(string cartoonName);

        /// <summary>
        /// Flags are keyed by string; this interface can set them but offers no way to clear one.
        /// </summary>
        bool HasFlag(string flagName);
        void SetFlag(string flagName);

        void SetIntParam(string paramName, int val);
        int GetIntParam(string paramName);

        int GetCollectable(AwardCollectableType type);
        void AddCollectable(AwardCollectableType type, int count);
        void SetCollectable(AwardCollectableType type, int count);

        bool IsAwardCompleted(AwardType type);
        void SetAwardCompleted(AwardType type);

        bool HasPendingBonus();
        bool IsBonusActive(BonusTypes type);
        void ActivateBonus(BonusTypes type);

        /// <summary>
        /// Statistics are stored and read by level number, and GetAllLevelStats returns them all as
        /// a list.
        /// </summary>
        void SetLevelStats(int levelNumber, LevelStatistics stats);
        LevelStatistics GetLevelStats(int levelNumber);
        List<LevelStatistics> GetAllLevelStats();   // for defining number of available bonuses
    }
}
