/*
 * Drives a level map screen that shows one of two level sets, standard or collection, each in its
 * own content panel with its own road. On Start it collects every MapButton under both panels,
 * sorts them by level number into five lists, then picks the view from cheat mode, collector mode,
 * profile flags and the last loaded level. Each view switch stores the choice in the scene
 * manager, redraws the completion counter, reveals buttons by medal and unlock state, draws the
 * road and moves the map and pointer to the next level. PlayLevel records the chosen level in the
 * profile before loading it or its cartoon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace game
{
	public class MapSceneController : MonoBehaviour {
		public RectTransform MoveRect;
		public RectTransform MapRect;
		public GameObject Bubble;
		public Text CompleteSeText;
		public Text CompleteCeText;
		public GameObject CollectLevelsTutor;
		public GameObject Finger;
		public Button SwitchViewButton;
		public GameObject ContentSE;
		public GameObject ContentCE;
		public MapButton LastSeLevelButton;
		public CTutorialControl BonusLevelsTutorial;

		private MapRoad _roadSe;
		private MapRoad _roadCe;
		private MapBubble _mapBubble;
		private IPlayerProfile _profile;
		private GameController _gc;
		/// <summary>
		/// True while the standard set is shown; SwitchLevels flips it and SetCompleteCount uses it
		/// to choose which counter is active.
		/// </summary>
		private bool _standardLevelsVisible = true;
	
		/// <summary>
		/// Filled once by GatherLevelButtons in ascending level order, with each button placed in
		/// exactly one of these five lists.
		/// </summary>
		private readonly List<MapButton> _standardLevels = new List<MapButton>();
		private readonly List<MapButton> _collectionLevels = new List<MapButton>();
		private readonly List<MapButton> _standardBonusLevels = new List<MapButton>();
		private readonly List<MapButton> _collectionBonusLevels = new List<MapButton>();
		private readonly List<MapButton> _minigameLevels = new List<MapButton>();
		/// <summary>
		/// Profile flag that keeps the level 61 bonus tutorial from being shown more than once.
		/// </summary>
		private const string BonusLevelsTutorialFlag = "bonus-levels-tutorial-sown";

		void Awake ()
		{
			_gc = GameController.Instance;
			_profile = _gc.Profile;

			_mapBubble = new MapBubble (Bubble, MapRect, GetComponent<RectTransform>());
			// Passing true finds the road even on an inactive panel, which matters because
			// SwitchToView deactivates one of the two panels.
			_roadSe = ContentSE.GetComponentInChildren<MapRoad>(true);
			_roadCe = ContentCE.GetComponentInChildren<MapRoad>(true);
		}

		void Start()
		{
			// Must run before any SwitchToView call, since that method reads the lists filled
			// here.
			GatherLevelButtons();

			// Cheat mode enables every button and restores the view stored in the scene manager,
			// skipping the collector checks below.
			if(_gc.IsMapCheats)
			{
				_standardLevels.ForEach(b => b.ShowEnabled());
				_standardBonusLevels.ForEach(b => b.ShowEnabled());
				_collectionLevels.ForEach(b => b.ShowEnabled());
				_collectionBonusLevels.ForEach(b => b.ShowEnabled());
				_minigameLevels.ForEach(b => b.ShowEnabled());

				var flag = !_gc.GetSceneManager().MapSceneCeViewFlag;
				SwitchToView(flag);
				return;
			}

			// The standard view is forced until collector mode is on and LastSeLevelButton has a
			// medal.
			if(!_gc.IsCollectorMode || LastSeLevelButton.Stats.Medal == 0)
			{
				SwitchToView(true);
				return;
			}

			// On the first eligible visit the collection tutor is shown, the flag is saved and the
			// collection view opens.
			if(!_profile.HasFlag("collector_tutor_shown"))
			{
				CollectLevelsTutor.SetActive(true);
				_gc.Profile.SetFlag("collector_tutor_shown");
				SwitchToView(false);
				return;
			}

			// Reopens the collection view if SwitchToView last stored it as the current view.
			if(_gc.GetSceneManager().MapSceneCeViewFlag)
			{
				SwitchToView(false);
				return;
			}

			// Otherwise the last loaded level decides: 50 falls in 46 to 60, so the collection
			// view opens; 45 is in neither set, so the standard view opens.
			var ceLevelsWithoutRange = new List<int> {69, 70, 401, 402, 403};
			var lastLoadedLevel = _gc.Profile.GetIntParam("last_loaded_level");
			var shouldSwitchToCe = lastLoadedLevel >= 46 && lastLoadedLevel <= 60 || ceLevelsWithoutRange.Contains(lastLoadedLevel);

			SwitchToView(!shouldSwitchToCe);
		}

		private void SetCompleteCount()
		{
			// Minigame buttons are left out of both counts; with 12 counted buttons of which 5
			// have a medal the text reads "5/12".
			var completeSeCount = _standardLevels.Count(b => b.Stats.Medal >0 && b.MiniGameType == MINIGAME_TYPE.NONE);
			var standard = _standardLevels.Count(b => b.MiniGameType == MINIGAME_TYPE.NONE);
			CompleteSeText.text = completeSeCount.ToString() + "/" + standard.ToString();

			var completeCeCount = _collectionLevels.Count(b => b.Stats.Medal >0 && b.MiniGameType == MINIGAME_TYPE.NONE);
			var collections = _collectionLevels.Count(b => b.MiniGameType == MINIGAME_TYPE.NONE);
			CompleteCeText.text = completeCeCount.ToString() + "/" + collections.ToString();

			CompleteSeText.gameObject.SetActive(_standardLevelsVisible);
			CompleteCeText.gameObject.SetActive(!_standardLevelsVisible);
		}

		private void SwitchToView(bool isStandard)
		{
			// Stored so that Start can restore the collection view when the map is opened again.
			_gc.GetSceneManager().MapSceneCeViewFlag = !isStandard;
			_standardLevelsVisible = isStandard;
			ContentSE.SetActive(_standardLevelsVisible);
			ContentCE.SetActive(!_standardLevelsVisible);
			HideBubble();

			SetCompleteCount();
			// The switch button stays inactive until LastSeLevelButton has a medal, unless cheats
			// are on.
			SwitchViewButton.interactable = LastSeLevelButton.Stats.Medal != 0 || _gc.IsMapCheats;

			
			SwitchViewButton.GetComponentInChildren<Text>().text = isStandard ?_gc.GetTextReplaceController().GetTextByKey("CollectionLevels"): _gc.GetTextReplaceController().GetTextByKey("NormalLevels");

			var levels = isStandard ? _standardLevels : _collectionLevels;
			var bonusLevels = isStandard ? _standardBonusLevels : _collectionBonusLevels;//bonus

			// Minigame buttons share one list and are split by edition here on every switch.
			var minigameLevels = _minigameLevels.FindAll(l => isStandard? l.IsStandardEdition : !l.IsStandardEdition);

			var road = isStandard ? _roadSe : _roadCe;

			road.ClearRoadPoints();
			MapButton lastNotCompletedLevel = null;
			MapButton lastCompletedLevel = null;

			// Scanning in ascending order leaves lastCompletedLevel as the highest button with a
			// medal and lastNotCompletedLevel as the lowest without one; with medals on 1, 2 and 4
			// they are 4 and 3. Other buttons without a medal stay hidden.
			foreach(var level in levels)
			{
				if(level.Stats.Medal > 0)
				{
					level.ShowEnabled();
					lastCompletedLevel = level;
				}

				else if(level.Stats.Medal == 0 && lastNotCompletedLevel == null)
				{
					lastNotCompletedLevel = level;
				}
			}

			foreach(var level in bonusLevels)
			{
				if(level.IsVisible())
				{
					// Level 61 triggers the bonus tutorial once, centring the map on it first.
					if(level.LevelNumber == 61 && !_profile.HasFlag(BonusLevelsTutorialFlag))
					{
						_profile.SetFlag(BonusLevelsTutorialFlag);
						MoveCameraToLevel(level);
						BonusLevelsTutorial.gameObject.SetActive(true);
					}

					if(level.IsUnlocked() || _gc.IsMapCheats)
					{
						level.ShowEnabled();
					}
					else
					{
						level.ShowDisabled();
					}
				}
			}

			foreach (var level in minigameLevels)
			{
				if(level.IsUnlocked())
				{
					level.ShowEnabled();
				}
			}

			// With progress on both sides the road is drawn to the last completed level, then
			// animated to the next one; when every level has a medal, or in cheat mode, it is
			// drawn to the set's last button. With no medals and no cheats, no road is drawn.
			if(lastNotCompletedLevel != null && lastCompletedLevel != null)
			{
				road.ShowToPoint(lastCompletedLevel.transform.position);
				StartCoroutine(road.ShowFromPointToPoint(lastCompletedLevel.transform.position, lastNotCompletedLevel.transform.position, 2f));
			}
			else if(lastNotCompletedLevel == null || _gc.IsMapCheats)
			{
				road.ShowToPoint(isStandard ? _standardLevels.Last().transform.position : _collectionLevels.Last().transform.position);
			}

			
			// The next unfinished level gets the pointer, is revealed, centred and may play its
			// first-time animation.
			if(lastNotCompletedLevel != null)
			{
				SetSelectionPointer(lastNotCompletedLevel);
				lastNotCompletedLevel.ShowEnabled();
				MoveCameraToLevel(lastNotCompletedLevel);
				ShowFirstTimeLevel(lastNotCompletedLevel);
				return;
			}
			
			// When every level has a medal, focus goes to the last loaded level if it belongs to
			// this set, else the last completed one, else the pointer is hidden.
			var lastLoadedLevel = _gc.Profile.GetIntParam("last_loaded_level");
			var savedClickedButton = levels.Find(b => b.LevelNumber == lastLoadedLevel);

			if(savedClickedButton != null)
			{
				MoveCameraToLevel(savedClickedButton);
				SetSelectionPointer(savedClickedButton);
			}
			else if(lastCompletedLevel != null)
			{
				MoveCameraToLevel(lastCompletedLevel);
				SetSelectionPointer(lastCompletedLevel);
			}
			else
			{
				Finger.SetActive(false);
			}
		}
	
		private void SetSelectionPointer(MapButton mapButton)
		{
			Finger.transform.position = mapButton.transform.position;
			Finger.GetComponentInChildren<Image>().sprite = mapButton.SelectionSprite;
			Finger.SetActive(true);
		}
	
		private void GatherLevelButtons()
		{

			var levels = ContentSE.GetComponentsInChildren<MapButton>(true).ToList();
			levels.AddRange(ContentCE.GetComponentsInChildren<MapButton>(true).ToList());

			// Sorting by LevelNumber keeps every list ascending, which the scan in SwitchToView
			// and the Last calls rely on. The minigame check runs first, so a minigame button
			// never lands in a bonus list.
			levels.OrderBy(b=>b.LevelNumber).ToList().ForEach(b =>
			{
				b.Init(this);
				b.Hide();

				if(b.MiniGameType != MINIGAME_TYPE.NONE)
				{
					_minigameLevels.Add(b);
					return;
				}

				if(b.IsStandardEdition)
				{
					if(b.IsBonus)
					{
						_standardBonusLevels.Add(b);
						return;
					}

					_standardLevels.Add(b);
					return;
				}

				if(b.IsBonus)
				{
					_collectionBonusLevels.Add(b);
					return;
				}

				_collectionLevels.Add(b);
			});
		}

		private void MoveCameraToLevel(MapButton mapButton)
		{
			// Negating the button's anchored position shifts MoveRect so the button sits at its
			// origin: a button at (300, -120) gives MoveRect (-300, 120).
			var c = mapButton.GetComponent<RectTransform>().anchoredPosition;
			var p = MoveRect.anchoredPosition;
			p.x = -c.x;
			p.y = -c.y;

			MoveRect.anchoredPosition = p;
		}

		private void ShowFirstTimeLevel(MapButton button)
		{
			MoveCameraToLevel(button);
			// The flag key contains the level number, so each level's animation plays once per
			// profile.
			if(!_profile.HasFlag("level"+button.LevelNumber+"_first_time"))
			{
				AnimateFirstTimeLevel(button.GetComponent<RectTransform>());
				_profile.SetFlag("level"+button.LevelNumber+"_first_time");
			}
		}

		private void AnimateFirstTimeLevel(RectTransform buttonRect)
		{
			var fingerImage = Finger.GetComponentInChildren<Image>(true);

			// Button and pointer start invisible; after 0.5 both fade in from 0 to 1 while the
			// attached audio plays.
			buttonRect.localScale = new Vector3(0f, 0f , 0f);
			fingerImage.color = new Color(1f, 1f, 1f, 0f);

			this.ExecAfterDelay(() => {
				StartCoroutine(CommonIncludes.UniversalTimeLerp(0f, 1f, 1f, v => buttonRect.localScale = new Vector3(v, v, v)));
				StartCoroutine(CommonIncludes.UniversalTimeLerp(0f, 1f, 1f, v => fingerImage.color = new Color(1f, 1f, 1f, v)));
				GetComponent<AudioSource>().Play();
			}, 0.5f);
		}

		public void SwitchLevels()
		{
			SwitchToView(!_standardLevelsVisible);
		}

		public void PlayLastAvailableLevel()
		{
			var levels = _standardLevelsVisible ? _standardLevels : _collectionLevels;
			// Picks the first button without a medal, or the set's last button when all have one.
			var level = levels.Find(b=>b.Stats.Medal == 0) ?? levels.Last();
			PlayLevel(level);
		}

		public void PlayLevel(MapButton clickedLevel)
		{
			// Saved so Start and SwitchToView can focus this level when the map is shown again.
			_gc.Profile.SetIntParam("last_loaded_level", clickedLevel.LevelNumber);
			_gc.GetSceneManager().AfterLevelCartoonScene = clickedLevel.AfterLevelCartoonName;

			// A level with a cartoon plays it first, with the level number stored so the scene
			// manager can load the level afterwards.
			if(!string.IsNullOrEmpty(clickedLevel.CartoonName))
			{
				_gc.GetSceneManager().LevelAfterCartoon = clickedLevel.LevelNumber;
				_gc.GetSceneManager().MoveToScene(clickedLevel.CartoonName, false);
				return;
			}

			_gc.GetSceneManager().LoadLevel(clickedLevel.LevelNumber);
		}

		public void ShowBubble(MapButton button)
		{
			// The bubble is hidden again on every view switch through HideBubble.
			_mapBubble.ShowForLevel(button);
		}

		public void HideBubble()
		{
			_mapBubble.Hide();
		}	
	}
}
