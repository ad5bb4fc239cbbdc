/*
 * Holds per-level settings, exposed as a scene-wide singleton set in Awake. These cover medal
 * timings, ground colour, weather cycles, upgrade caps, starting workers and resources, music,
 * dialogs, cutscene, and start and end events. Objectives are gathered from child CObjective
 * components on each access. In the editor, OnValidate pushes GroundType to every BuildingGround
 * and derives the silver and bronze times from gold.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RotaryHeart.Lib.SerializableDictionary;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace game
{
    /// <summary>
    /// Medal time thresholds; OnValidate overwrites silverTime and bronzeTime from goldTime, so the
    /// field defaults here do not survive validation.
    /// </summary>
    [Serializable] public class LevelTimingData
    {
        public float goldTime = 200.0f;
        public float silverTime = 80.0f;
        public float bronzeTime = 50.0f;
    }

    [Serializable] public class UpgradesTypeDictionary: SerializableDictionaryBase<E_UPGRADE_TYPE, int> {}
    public class CLevelConfig : MonoBehaviour
    {
        public static CLevelConfig Instance { get; private set; }

        public LevelTimingData Timing;

        public BuildingGround.GroundTypes GroundType;

        public List<WeatherData> WeatherCycles;

        /// <summary>
        /// Each listed upgrade type is capped at 3 by default; types absent from the dictionary get
        /// 0 from GetMaxUpgradeLevel.
        /// </summary>
        [Header("Upgrade")]
        public UpgradesTypeDictionary _upgradeLimits = new UpgradesTypeDictionary
        {
            {E_UPGRADE_TYPE.E_FOOD_UPGRADE,    3},
            {E_UPGRADE_TYPE.E_WOOD_UPGRADE,    3},
            {E_UPGRADE_TYPE.E_GOLD_UPGRADE,    3},
            {E_UPGRADE_TYPE.E_MANA_UPGRADE,    3},
            {E_UPGRADE_TYPE.E_WORKER_UPGRADE,  3},
            {E_UPGRADE_TYPE.E_TOWER_UPGRADE,   3},
            {E_UPGRADE_TYPE.E_BARRACK_UPGRADE, 3},
            {E_UPGRADE_TYPE.E_CARPET_UPGRADE,  3}

        };

        [Range(0, 10)]
        public int InitialWorkersCount = 1;

        public ResourceList StartResources;

        public string MusicClipName = "random";

        public DialogSO StartDialog;
        public DialogSO EndDialog;

        public PlayableDirector CutsceneDirector;

        /// <summary>
        /// Builds a new list on every access from the active child components.
        /// </summary>
        public List<CObjective> Objectives => GetComponentsInChildren<CObjective>().ToList();

        public UnityEvent StartLevelEvent;
        public UnityEvent EndLevelEvent;

        public float LevelStartAnimationTimeout;
        public float LevelEndAnimationTimeout;

        public int GetMaxUpgradeLevel(E_UPGRADE_TYPE type)
        {
            // An upgrade type missing from the dictionary reads as maximum level 0.
            return _upgradeLimits.ContainsKey( type ) == false ? 0 : _upgradeLimits[ type ];
        }

        public float[] GetLevelTimings()
        {
            // On EASY, every threshold is scaled by 1.1 (gold 200 becomes 220). The array order is
            // bronze, silver, gold, the reverse of the field order.
            float diffCoeff = GameController.Instance.Profile.Difficulty == DIFFICULTY_NAMES.EASY ? 1.1f : 1f;
            return new[]{ Timing.bronzeTime*diffCoeff, Timing.silverTime*diffCoeff, Timing.goldTime*diffCoeff };
        }

        private void Awake()
        {
            // Whichever instance runs Awake last becomes Instance.
            Instance = this;
        }

        private void OnValidate()
        {
            var grounds = FindObjectsOfType<BuildingGround>();
            foreach (var ground in grounds) ground.SetGroundSprite(GroundType);

            // With goldTime 200, this gives silver 230 and bronze 290, so bronze always ends up
            // the largest threshold.
            Timing.silverTime = Timing.goldTime + 30.0f;
            Timing.bronzeTime = Timing.silverTime + 60.0f;
        }
    }

}
