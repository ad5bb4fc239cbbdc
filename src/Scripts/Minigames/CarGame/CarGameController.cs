/*
 * Runs a timed round. Every PatternRoadLength seconds it spawns borders from the next Pattern
 * entry at distinct random start points, then moves them each frame. It fires each border's Effect
 * once when the border reaches the character's collider, and destroys the border when it reaches
 * RemoveCollider. Border's public actions call back into ChangeScore, PauseTimer, ActivateShield
 * and DestroyBorders. When the countdown ends, FinishGame stops spawning and, after delays, shows
 * fireworks and a result panel that awards 500 points per score unit.
 */
using System;
using System.Collections.Generic;
using CardGame;
using game;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace CarGame
{
    public class CarGameController : MonoBehaviour, ICheat
    {
        /// <summary>
        /// Each entry is read as decimal digits, lowest first, and each digit d spawns
        /// BordersPrefab[d - 1]; for example 312 spawns prefabs 1, 0 and 2 at three different start
        /// positions.
        /// </summary>
        public List<int> Pattern;
        public float PatternRoadLength;

        public List<Transform> StartBordersPositions;

        public List<Border> BordersPrefab;
        public List<Border> ActivBorders = new List<Border>();

        public Text ScoreText;
        public CarController Character;

        public MinigameResult LevelResultPanel;

        public Panel InGameMenuPanel;

        public Collider2D RemoveCollider;

        public float LevelTime = 30f;

        [Header("MUSIC")]
        public string MusicClipName = "random";
        
        private Collider2D _dragonCollider;
        /// <summary>
        /// Seconds left until the next pattern spawns. It counts down even while the tutorial is
        /// paused, so a spawn can follow at once on resume.
        /// </summary>
        private float _toNextPatternLeft;
        private int _patternIndex;
        private Transform _bordersContainer;
        private int _score;
        private int _fullScore;
        private RaceTutorial _tutorial;
        private GameController _gc;

        void Start()
        {
            _gc = GameController.Instance;
            _toNextPatternLeft = PatternRoadLength;
            _bordersContainer = transform.Find("Borders");
            
            ScoreText = GetComponentInChildren<Text>();
            
            _dragonCollider = Character.GetComponentInChildren<Collider2D>();
            
            _gc.GetSoundManager().StartMusicClip(MusicClipName);
            
            ChangeScore(0);
            GetComponentInChildren<CountDownTimer>().StartTimer(LevelTime, FinishGame);
            
            _tutorial = gameObject.GetComponent<RaceTutorial>();
            
            GetComponent<InGameDialog>().StartInGameDialog();
        }

        private void Update()
        {
            // Walks backwards so RemoveAt(i) does not shift entries that have not been visited
            // yet.
            for (var i = ActivBorders.Count-1; i >= 0; i--)
            {
                var border = ActivBorders[i];
                border.ControllerUpdate(Time.deltaTime);
                
                // isHit limits the effect to one call per border, although the border stays
                // overlapped for several frames.
                if ( (!border.isHit) && (_dragonCollider.OverlapPoint( border.transform.position)))
                {
                    border.Effect.Invoke();
                    border.isHit = true;
                }
                
                if (RemoveCollider.OverlapPoint(border.transform.position))
                {
                    Destroy(border.gameObject);
                    ActivBorders.RemoveAt(i);
                }
            }
            
            
            _toNextPatternLeft -= Time.deltaTime;
            
            if(_tutorial.IsPaused)
                return;
            
            if(_toNextPatternLeft > 0)
                return;
            
            _tutorial.incStep();
            _toNextPatternLeft = PatternRoadLength;
            
            List<int> startBorders = new List<int>();
            
            for (var i = 0; i < StartBordersPositions.Count; i++)
            {
                startBorders.Add(i);
            }

            var element = Pattern[_patternIndex];
            _patternIndex++;
            if (_patternIndex >= Pattern.Count)
            {
                _patternIndex = 0;
            }

            while (element > 0)
            {
                // Digits are consumed lowest first. GetFreeIndex removes the slot it picks, so
                // borders of one pattern never share a start position.
                var border = Instantiate(BordersPrefab[element % 10 - 1], _bordersContainer);
                element /= 10;
                border.transform.position = StartBordersPositions[GetFreeIndex(startBorders)].position;
                border.SetActive(1, true);
                // A negative time step moves the new border back along its path by a random
                // amount, so borders spawned together start staggered.
                border.ControllerUpdate(Random.Range(-2f, 0));
                border.gameObject.SetActive(true);
                ActivBorders.Add(border);
            }
        }

        /// <summary>
        /// Picks and removes a random entry, so successive calls return distinct values; returns -1
        /// once the list is empty.
        /// </summary>
        private int GetFreeIndex(List<int> indexes)
        {
            if (indexes.Count <= 0)
                return -1;
            
            int rand = UnityEngine.Random.Range(0, indexes.Count);
            var res = indexes[rand];
            indexes.RemoveAt(rand);
            return res;
        }

        public void ChangeScore(int delta)
        {
            // While shielded, penalties are ignored entirely, including the damage effect; the
            // score is clamped so it never drops below zero.
            if((delta<0)&&(Character.Shield))
                return;
            
            if(delta<0)
                Character.ShowDamage();
            
            _score += delta;
            
            if (_score < 0)
            {
                _score = 0;
            }
            
            ScoreText.text = _score.ToString();
        }

        public void PauseTimer(Vector3 fromPos)
        {
            GetComponentInChildren<CountDownTimer>().PauseTimer(7.0f, fromPos);
        }
        
        public void ActivateShield()
        {
            Character.Shield = true;
        }

        public void DestroyBorders()
        {
            _fullScore += 750;
            
            // Only hides negative borders that have not been hit yet, and marks them hit so their
            // Effect cannot fire; they stay in ActivBorders and Update still moves and removes
            // them.
            foreach (var border in ActivBorders)
            {
                if (border.isHit)
                    continue;
                
                if (!border.isNegative)
                    continue;

                border.isHit = true;
                border.gameObject.SetActive(false);
            }
        }

        public void FinishGame()
        {
            // Pushes the next spawn practically out of reach; borders already on screen keep
            // moving.
            _toNextPatternLeft = Int32.MaxValue;
            
            StartCoroutine(CommonIncludes.DoAfterSeconds(4, ()=>{CommonIncludes.GetChildGameObject(gameObject, "fireworks").SetActive(true);}));
            
            StartCoroutine(CommonIncludes.DoAfterSeconds(6,()=>
            {
                var data = new MinigameGameData
                {
                    Score = _score*500,
                    Counter1 = _score,
                    Medal = 3,
                    Type = MINIGAME_TYPE.MG_RACE
                };

                LevelResultPanel.Show(data);
            }));
        }

        public void NumPadEnterCheat()
        {
            // Stops any pending result coroutines first, so the panel is not scheduled twice.
            StopAllCoroutines();
            FinishGame();
        }
    }
}
