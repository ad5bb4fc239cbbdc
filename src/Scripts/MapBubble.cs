/*
 * Fills and places the info bubble for a map button. The constructor finds every child by name
 * once, sets the fixed captions from localized keys, and builds the row groups for each kind of
 * level. ShowForLevel and ShowForMiniGame hide the groups, show those that fit the button, and
 * write its stats through setter-only properties that format the text. They then pass SetPosition
 * to the button's ExecAfterDelay with a delay of 0. SetPosition places the bubble at the button
 * and picks a pivot that keeps it inside the interface bounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    internal class MapBubble
    {
        private readonly GameObject _bubbleBody;
        /// <summary>
        /// The four rows for a completed regular level: complete count, last time, best time and
        /// best score.
        /// </summary>
        private readonly List<GameObject> _fullInfo;
        private readonly GameObject _firstTimeText;
        private readonly RectTransform _bubbleRect;
        private readonly RectTransform _mapRect;
        /// <summary>
        /// Half the interface size. SetPosition compares positions against it as the distance from
        /// the center to each edge.
        /// </summary>
        private readonly Vector2 _halfInterfaceSize;

        private readonly Text _levelNumberText;
        private readonly GameObject _puzzle;
        private readonly GameObject _puzzleOk;
        private readonly GameObject _mapPieces;

        private readonly Text _completeCountText;
        private readonly Text _lastTimeText;
        private readonly Text _bestTimeText;
        private readonly Text _lastScoreText;
        private readonly Text _bestScoreText;

        private readonly Text _miniGameNameText;
        private readonly Text _miniBestTitleText;
        private readonly Text _batsCountText;
        private readonly Text _shipsCountText;
        private readonly Text _horsesCountText;
        private readonly Text _raceScoreCountText;
        private readonly Text _potionsCountText;

        private readonly GameObject _levelNumberHolder;
        private readonly GameObject _levelInfoHolder;

        /// <summary>
        /// These mini-game groups share objects such as the name text, complete_holder and
        /// best_total_holder. Showing a view therefore means hiding every group first and then
        /// enabling one, because hiding a group after enabling another would switch off the shared
        /// rows.
        /// </summary>
        private readonly List<GameObject> _miniShootingInfo = new List<GameObject>();
        private readonly List<GameObject> _miniTournamentInfo = new List<GameObject>();
        private readonly List<GameObject> _miniBattleshipsInfo = new List<GameObject>();
        private readonly List<GameObject> _miniRaceInfo = new List<GameObject>();
        private readonly List<GameObject> _miniPotionCraftInfo = new List<GameObject>();

        private readonly TextReplaceController _textReplaceController;

        public MapBubble(GameObject bubbleBody, RectTransform mapRect, RectTransform uiRect)
        {
            _textReplaceController = GameController.Instance.GetTextReplaceController();

            _bubbleBody = bubbleBody;
            _bubbleRect = _bubbleBody.GetComponent<RectTransform>();
            _mapRect = mapRect;
            // Computed once from sizeDelta at construction, so a later change in interface size is
            // not picked up.
            _halfInterfaceSize = uiRect.sizeDelta / 2f;

            _levelInfoHolder = _bubbleBody.GetChildGameObject("holder");

            _levelNumberText = _bubbleBody.GetChildGameObject("level_text").GetComponent<Text>();
            _mapPieces = _bubbleBody.GetChildGameObject("map_pieces");

            _puzzle = _bubbleBody.GetChildGameObject("puzzle");
            _puzzleOk = _puzzle.GetChildGameObject("ok");

            _completeCountText = _bubbleBody.GetChildGameObject("complete_count").GetComponent<Text>();
            // Splits the localized phrase around the "#p" placeholder so the count text can sit
            // between two captions. "Completed #p times" gives the prefix "Completed " and the
            // postfix " times". A phrase without "#p" becomes the whole prefix and an empty
            // postfix.
            string[] countArr = _textReplaceController.GetTextByKey("Complete_count").Split(new[] { "#p" }, System.StringSplitOptions.None);
            _bubbleBody.GetChildGameObject("complete_prefix").GetComponent<Text>().text = countArr.Length > 0 ? countArr[0] : "";
            _bubbleBody.GetChildGameObject("complete_postfix").GetComponent<Text>().text = countArr.Length > 1 ? countArr[1] : "";

            _bubbleBody.GetChildGameObject("time_text").GetComponent<Text>().text = (_textReplaceController.GetTextByKey("Time") + " ");
            _lastTimeText = _bubbleBody.GetChildGameObject("time_value").GetComponent<Text>();

            // The placeholder is removed because the value is shown in a separate Text next to the
            // caption.
            _bubbleBody.GetChildGameObject("total_text").GetComponent<Text>().text = _textReplaceController.GetTextByKey("Score").Replace("#p", "");
            _lastScoreText = _bubbleBody.GetChildGameObject("total_value").GetComponent<Text>();

            _bubbleBody.GetChildGameObject("best_time_text").GetComponent<Text>().text = _textReplaceController.GetTextByKey(("Best_time")).Replace("#p", "");
            _bestTimeText = _bubbleBody.GetChildGameObject("best_time_value").GetComponent<Text>();

            _bubbleBody.GetChildGameObject("best_total_text").GetComponent<Text>().text = _textReplaceController.GetTextByKey(("Best_score")).Replace("#p", "");
            _bestScoreText = _bubbleBody.GetChildGameObject("best_total_value").GetComponent<Text>();

            _firstTimeText = _bubbleBody.GetChildGameObject("first_time_text");

            _levelNumberHolder = _bubbleBody.GetChildGameObject("level_holder");

            // Each name lookup here is repeated in the mini-game groups below. They return the
            // same child objects, so the lists overlap.
            _fullInfo = new List<GameObject>
            {
                _bubbleBody.GetChildGameObject("complete_holder"),
                _bubbleBody.GetChildGameObject("last_time_holder"),
                _bubbleBody.GetChildGameObject("best_time_holder"),
                _bubbleBody.GetChildGameObject("best_total_holder")
            };

            _miniGameNameText = _bubbleBody.GetChildGameObject("mini_game_name").GetComponent<Text>();

            _miniBestTitleText = _bubbleBody.GetChildGameObject("mini_best_title").GetComponent<Text>();
            _bubbleBody.GetChildGameObject("bats_text").GetComponent<Text>().text = _textReplaceController.GetTextByKey("Best_frog").Replace("#p", "");
            _batsCountText = _bubbleBody.GetChildGameObject("bats_value").GetComponent<Text>();

            _bubbleBody.GetChildGameObject("ships_text").GetComponent<Text>().text = _textReplaceController.GetTextByKey("Best_ship") + " ";
            _shipsCountText = _bubbleBody.GetChildGameObject("ships_value").GetComponent<Text>();

            _bubbleBody.GetChildGameObject("horses_text").GetComponent<Text>().text = (_textReplaceController.GetTextByKey("WinCount").Replace("#p", ""));
            _horsesCountText = _bubbleBody.GetChildGameObject("horses_value").GetComponent<Text>();

            _bubbleBody.GetChildGameObject("race_score_text").GetComponent<Text>().text = _textReplaceController.GetTextByKey("Best_feather") + " ";
            _raceScoreCountText = _bubbleBody.GetChildGameObject("race_score_value").GetComponent<Text>();

            _bubbleBody.GetChildGameObject("potions_text").GetComponent<Text>().text = _textReplaceController.GetTextByKey("Best_potions") + " ";
            _potionsCountText = _bubbleBody.GetChildGameObject("potions_value").GetComponent<Text>();

            _miniShootingInfo.Add(_miniGameNameText.gameObject);
            _miniShootingInfo.Add(_bubbleBody.GetChildGameObject("complete_holder"));
            _miniShootingInfo.Add(_miniBestTitleText.gameObject);
            _miniShootingInfo.Add(_bubbleBody.GetChildGameObject("bats_holder"));
            _miniShootingInfo.Add(_bubbleBody.GetChildGameObject("best_total_holder"));

            _miniTournamentInfo.Add(_miniGameNameText.gameObject);
            _miniTournamentInfo.Add(_bubbleBody.GetChildGameObject("complete_holder"));
            _miniTournamentInfo.Add(_miniBestTitleText.gameObject);
            // The parent of the value text is the row holding its caption and value, so the whole
            // row is toggled.
            _miniTournamentInfo.Add(_horsesCountText.transform.parent.gameObject);
            _miniTournamentInfo.Add(_bubbleBody.GetChildGameObject("best_total_holder"));

            _miniBattleshipsInfo.Add(_miniGameNameText.gameObject);
            _miniBattleshipsInfo.Add(_bubbleBody.GetChildGameObject("complete_holder"));
            _miniBattleshipsInfo.Add(_miniBestTitleText.gameObject);
            _miniBattleshipsInfo.Add(_shipsCountText.transform.parent.gameObject);
            _miniBattleshipsInfo.Add(_bubbleBody.GetChildGameObject("best_total_holder"));

            _miniRaceInfo.Add(_miniGameNameText.gameObject);
            _miniRaceInfo.Add(_bubbleBody.GetChildGameObject("complete_holder"));
            _miniRaceInfo.Add(_miniBestTitleText.gameObject);
            _miniRaceInfo.Add(_raceScoreCountText.transform.parent.gameObject);
            _miniRaceInfo.Add(_bubbleBody.GetChildGameObject("best_total_holder"));

            _miniPotionCraftInfo.Add(_miniGameNameText.gameObject);
            _miniPotionCraftInfo.Add(_bubbleBody.GetChildGameObject("complete_holder"));
            // Potion craft is the only mini-game group that also includes the two time rows.
            _miniPotionCraftInfo.Add(_bubbleBody.GetChildGameObject("last_time_holder"));
            _miniPotionCraftInfo.Add(_bubbleBody.GetChildGameObject("best_time_holder"));
            _miniPotionCraftInfo.Add(_miniBestTitleText.gameObject);
            _miniPotionCraftInfo.Add(_potionsCountText.transform.parent.gameObject);
            _miniPotionCraftInfo.Add(_bubbleBody.GetChildGameObject("best_total_holder"));
        }

        private int CompleteCount
        {
            set
            {
                _completeCountText.text = value.ToString();
            }
        }

        private int LastTime
        {
            set
            {
                // Turns whole seconds into minutes:seconds with zero-padded seconds, so 125 gives
                // "2:05". Minutes are not capped, so 3725 gives "62:05".
                _lastTimeText.text = $"{value / 60}:{value % 60:00}";
            }
        }

        private int BestTime
        {
            set
            {
                // Same format as LastTime, so a best time of 59 seconds shows as "0:59".
                _bestTimeText.text = $"{value / 60}:{value % 60:00}";
            }
        }

        private int LastScore
        {
            set
            {
                _lastScoreText.text = value.ToString();
            }
        }

        private int BestScore
        {
            set
            {
                _bestScoreText.text = value.ToString();
            }
        }

        private int Bats
        {
            set
            {
                _batsCountText.text = value.ToString();
            }
        }

        private int Ships
        {
            set
            {
                _shipsCountText.text = value.ToString();
            }
        }

        private int Horses
        {
            set
            {
                _horsesCountText.text = value.ToString();
            }
        }

        private int RaceScore
        {
            set
            {
                _raceScoreCountText.text = value.ToString();
            }
        }

        private int PotionsCount
        {
            set
            {
                _potionsCountText.text = value.ToString();
            }
        }

        /// <summary>
        /// Only deactivates the bubble body. The group state is left as it is and is reset by the
        /// next Show call.
        /// </summary>
        public void Hide()
        {
            _bubbleBody.SetActive(false);
        }

        /// <summary>
        /// The map-pieces indicator is hidden before the mini-game branch, so it stays hidden for
        /// every mini-game. For regular levels it is shown again further down only for bonus
        /// buttons that carry a flag unlock condition.
        /// </summary>
        public void ShowForLevel(MapButton button)
        {
            IPlayerProfile profile = GameController.Instance.Profile;

            _mapPieces.SetActive(false);

            if (button.MiniGameType != MINIGAME_TYPE.NONE)
            {
                ShowForMiniGame(button);
                return;
            }
            _levelNumberHolder.SetActive(true);
            _levelInfoHolder.SetActive(true);

            // Every mini-game group is hidden, which also hides the rows they share with
            // _fullInfo. The medal branch below turns those rows back on.
            _miniShootingInfo.ForEach(f => f.SetActive(false));
            _miniBattleshipsInfo.ForEach(f => f.SetActive(false));
            _miniTournamentInfo.ForEach(f => f.SetActive(false));
            _miniPotionCraftInfo.ForEach(f => f.SetActive(false));
            _miniRaceInfo.ForEach(f => f.SetActive(false));

            _bubbleBody.SetActive(true);
            _levelNumberText.text = _textReplaceController.GetLevelNameText(button.LevelNumber);

            PuzzleStatus puzzleStatus = PuzzleStatus.NONE;

            // The puzzle marker appears only in collector mode for buttons with a puzzle part. The
            // check mark shows when the profile holds the flag made from the piece prefix and the
            // level number. NONE hides both.
            if (button.HasPuzzlePart && GameController.Instance.IsCollectorMode)
            {
                puzzleStatus = profile.HasFlag(PuzzlePieceUI.PuzzlePiecePrefix + button.LevelNumber)
                    ? PuzzleStatus.FOUND
                    : PuzzleStatus.HIDDEN;
            }
            _puzzle.SetActive(puzzleStatus != PuzzleStatus.NONE);
            _puzzleOk.SetActive(puzzleStatus == PuzzleStatus.FOUND);

            // CE. map pieces (bonus)
            if (button.IsBonus && button.TryGetComponent(out LevelUnlockCondition_ProfileFlagsSet s))
            {
                int foundPieces = 0;
                // Counts how many of the unlock condition's target flags the profile already
                // holds.
                for (int i = 0; i < s.TargetFlags.Count; i++)
                {
                    if (GameController.Instance.Profile.HasFlag(s.TargetFlags[i]))
                    {
                        foundPieces++;
                    }
                }
                _mapPieces.SetActive(true);
                // The true argument includes inactive children, and an Image on _mapPieces itself
                // would also be listed first.
                var pieces = _mapPieces.GetComponentsInChildren<Image>(true);
                for (int i = 0; i < pieces.Length; i++)
                {
                    // The first foundPieces images turn white and the rest red. With 2 of 4 flags
                    // set, images 0 and 1 are white and images 2 and 3 are red.
                    pieces[i].color = i < foundPieces ? Color.white : Color.red;
                }
            }

            // A medal of 0 is treated as never completed: the stat rows are hidden and the
            // first-time text is shown.
            if (button.Stats.Medal == 0)
            {
                _fullInfo.ForEach(f => f.SetActive(false));

                _firstTimeText.SetActive(true);
                // Positioning is handed to ExecAfterDelay instead of being called here.
                // SetPosition itself forces the rect update before measuring.
                button.ExecAfterDelay(() => SetPosition(button), 0);
                return;
            }
            else
            {
                CompleteCount = button.Stats.CompleteCount;
                LastTime = (int)button.Stats.LastCompleteTime;
                BestTime = (int)button.Stats.BestCompleteTime;
                LastScore = button.Stats.LastScore;
                BestScore = button.Stats.BestScore;

                _fullInfo.ForEach(f => f.SetActive(true));

                _firstTimeText.SetActive(false);

                // The name text belongs to every mini-game group but not to _fullInfo, so it is
                // hidden here explicitly.
                _miniGameNameText.gameObject.SetActive(false);

                // On easy difficulty the last-time value is disabled and the first child of its
                // row is hidden. The best-time row is deactivated as a whole.
                _lastTimeText.enabled = profile.Difficulty != DIFFICULTY_NAMES.EASY;
                _lastTimeText.transform.parent.GetChild(0).gameObject.SetActive(profile.Difficulty != DIFFICULTY_NAMES.EASY);

                _bestTimeText.transform.parent.gameObject.SetActive(profile.Difficulty != DIFFICULTY_NAMES.EASY);

                button.ExecAfterDelay(() => SetPosition(button), 0);
            }
        }

        /// <summary>
        /// Hides every group first because they share rows, then for a completed mini-game shows
        /// the group for its type and fills only the values that group displays. Counter1 holds the
        /// type-specific tally: potions, bats, ships, horses or race score.
        /// </summary>
        private void ShowForMiniGame(MapButton button)
        {
            _levelInfoHolder.SetActive(true);
            _levelNumberHolder.SetActive(false);
            _firstTimeText.SetActive(false);

            _fullInfo.ForEach(f => f.SetActive(false));
            _miniBattleshipsInfo.ForEach(f => f.SetActive(false));
            _miniShootingInfo.ForEach(f => f.SetActive(false));
            _miniTournamentInfo.ForEach(f => f.SetActive(false));
            _miniPotionCraftInfo.ForEach(f => f.SetActive(false));
            _miniRaceInfo.ForEach(f => f.SetActive(false));

            // An unplayed mini-game shows only the first-time text and the name row set below.
            if (button.Stats.Medal == 0)
            {
                _firstTimeText.SetActive(true);
            }
            else
            {
                switch (button.MiniGameType)
                {
                    case MINIGAME_TYPE.MG_CARDS:
                        // Cards reuses the regular-level rows rather than a dedicated group, so
                        // the time rows appear regardless of difficulty.
                        _fullInfo.ForEach(f => f.SetActive(true));
                        CompleteCount = button.Stats.CompleteCount;
                        LastTime = (int)button.Stats.LastCompleteTime;
                        BestTime = (int)button.Stats.BestCompleteTime;
                        LastScore = button.Stats.LastScore;
                        BestScore = button.Stats.BestScore;
                        break;
                    case MINIGAME_TYPE.MG_POTIONCRAFT:
                        _miniPotionCraftInfo.ForEach(f => f.SetActive(true));
                        CompleteCount = button.Stats.CompleteCount;
                        LastTime = (int)button.Stats.LastCompleteTime;
                        BestTime = (int)button.Stats.BestCompleteTime;
                        LastScore = button.Stats.LastScore;
                        BestScore = button.Stats.BestScore;
                        PotionsCount = button.Stats.Counter1;
                        break;
                    case MINIGAME_TYPE.MG_SHOOTING:
                        _miniShootingInfo.ForEach(f => f.SetActive(true));
                        // Shooting, battleships, tournament and race set no times because their
                        // groups have no time rows.
                        CompleteCount = button.Stats.CompleteCount;
                        LastScore = button.Stats.LastScore;
                        BestScore = button.Stats.BestScore;
                        Bats = button.Stats.Counter1;
                        break;
                    case MINIGAME_TYPE.MG_BATTLESHIPS:
                        _miniBattleshipsInfo.ForEach(f => f.SetActive(true));
                        CompleteCount = button.Stats.CompleteCount;
                        LastScore = button.Stats.LastScore;
                        BestScore = button.Stats.BestScore;
                        Ships = button.Stats.Counter1;
                        break;
                    case MINIGAME_TYPE.MG_TOURNAMENT:
                        _miniTournamentInfo.ForEach(f => f.SetActive(true));
                        CompleteCount = button.Stats.CompleteCount;
                        LastScore = button.Stats.LastScore;
                        BestScore = button.Stats.BestScore;
                        Horses = button.Stats.Counter1;
                        break;
                    case MINIGAME_TYPE.MG_RACE:
                        _miniRaceInfo.ForEach(f => f.SetActive(true));
                        CompleteCount = button.Stats.CompleteCount;
                        LastScore = button.Stats.LastScore;
                        BestScore = button.Stats.BestScore;
                        RaceScore = button.Stats.Counter1;
                        break;
                    case MINIGAME_TYPE.NONE:
                        Debug.LogError("We should never reach here.");
                        break;
                    default:
                        break;
                }
            }

            // The name row is set and shown for every mini-game, whether or not it has been
            // played.
            _miniGameNameText.text = GameController.Instance.GetTextReplaceController().GetTextByKey(MapButton.MiniGameTypeToTransKey[button.MiniGameType]);
            _miniGameNameText.gameObject.SetActive(true);

            _bubbleBody.SetActive(true);
            button.ExecAfterDelay(() => SetPosition(button), 0);
        }

        /// <summary>
        /// Moves the bubble to the button's world position, then adds the map's anchored offset to
        /// get its position relative to the interface center. Vertically, if the bubble top plus a
        /// 75-unit margin would reach the top edge, pivot y becomes 1 and the bubble hangs below
        /// the button; otherwise pivot y is 0.1 and it sits above. Example: half size (960, 540),
        /// bubble 300x200, button height 100, anchored y 300, map y 0: 300 + 200 + 75 = 575 ≥ 540,
        /// so pivot y is 1 and y becomes 250.
        /// </summary>
        private void SetPosition(Component button)
        {
            // Forces a rect update so the sizes read below reflect the rows just activated.
            _bubbleRect.ForceUpdateRectTransforms();
            float buttonHeight = button.GetComponent<RectTransform>().rect.height;
            float bubbleHeight = _bubbleRect.rect.height;
            float bubbleWidth = _bubbleRect.rect.width;
            Vector2 pivot = new Vector2(0, 0);
            int threshold = 75;

            _bubbleRect.position = button.transform.position;
            Vector2 anchoredPosition = _bubbleRect.anchoredPosition;
            float mapRectY = _mapRect.anchoredPosition.y;
            float mapRectX = _mapRect.anchoredPosition.x;

            if (anchoredPosition.y + mapRectY + bubbleHeight + threshold >= _halfInterfaceSize.y)
            {
                pivot += new Vector2(0, 1);
                anchoredPosition += new Vector2(0, -buttonHeight / 2);
            }
            else
            {
                pivot += new Vector2(0, 0.1f);
                anchoredPosition += new Vector2(0, buttonHeight / 2);
            }

            // A right edge past the boundary gives pivot x 1, so the bubble extends left. Anchored
            // x 850 with width 300 gives 850 + 150 = 1000 ≥ 960. A left edge within 25 units of
            // the left boundary keeps pivot x 0 so the bubble extends right. Otherwise the bubble
            // is centered with pivot x 0.5.
            if (anchoredPosition.x + mapRectX + bubbleWidth / 2 >= _halfInterfaceSize.x)
            {
                pivot += new Vector2(1, 0);
            }
            else if (anchoredPosition.x + mapRectX - bubbleWidth / 2 - 25 <= -_halfInterfaceSize.x)
            {
                pivot += new Vector2(0, 0);
            }
            else
            {
                pivot += new Vector2(0.5f, 0);
            }

            _bubbleRect.pivot = pivot;
            _bubbleRect.anchoredPosition = anchoredPosition;
        }
    }
}
