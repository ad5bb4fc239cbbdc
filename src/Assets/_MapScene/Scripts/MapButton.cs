/*
 * Level button on the map. Init runs once per button: it reads the level's stats from the profile,
 * picks the button sprite by medal value, and sends clicks to the map controller's PlayLevel.
 * Hover enter and exit show and hide the controller's bubble for this button. Unlock and
 * visibility come from condition components on the same GameObject, and all of them must hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RotaryHeart.Lib.SerializableDictionary;

namespace game
{
	/// <summary>
	/// Init looks up the sprite with Stats.Medal, so every medal value a level can have needs its
	/// own key.
	/// </summary>
	[Serializable]
	public class LvlMedalToBtnSprite : SerializableDictionaryBase<int, Sprite> {}

	public class MapButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		/// <summary>
		/// Static, so all buttons use the controller given by the most recent first-time Init.
		/// </summary>
		private static MapSceneController _mapScript;

		public int LevelNumber = 0;
		public string CartoonName;
		public string AfterLevelCartoonName;
		public bool IsBonus = false;
		public bool HasPuzzlePart = false;
		public LvlMedalToBtnSprite MedalToSprite = new LvlMedalToBtnSprite();
		public MINIGAME_TYPE MiniGameType;
		public Sprite SelectionSprite;
		// Если False то кнопка отображается только в обр. версии игры (с мг), иначе только в стандартной версии игры
		public bool IsStandardEdition = true;
		
		private IPlayerProfile _profile;
		private GameController _gc;
		private Image _image;
		private Button _button;
		private bool _initialized;

		// Словарь-локализатор имен мини-игр
		public static readonly IReadOnlyDictionary<MINIGAME_TYPE, string> MiniGameTypeToTransKey 
			= new Dictionary<MINIGAME_TYPE, string>
			{
				{MINIGAME_TYPE.MG_BATTLESHIPS, "MiniGame_Seabattle" },
				{MINIGAME_TYPE.MG_CARDS, "MiniGame_Icons"},
				{MINIGAME_TYPE.MG_SHOOTING, "MiniGame_Shooting"},
				{MINIGAME_TYPE.MG_TOURNAMENT, "MiniGame_Tournament"},
				{MINIGAME_TYPE.MG_RACE, "MiniGame_FlyingCarpet"},
				{MINIGAME_TYPE.MG_POTIONCRAFT, "MiniGame_Potions"},
			};

		public LevelStatistics Stats { get; private set; }

		public void ShowEnabled()
		{
			gameObject.SetActive(true);
			_button.interactable = true;
		}
		
		public void ShowDisabled()
		{
			gameObject.SetActive(true);
			_button.interactable = false;
		}
		
		public void Hide()
		{	
			gameObject.SetActive(false);
		}

		public void Init(MapSceneController mapSceneController)
		{
			// Repeat calls return at once, so the stats are not reread and no second click
			// listener is added.
			if (_initialized)
				return;
			_mapScript = mapSceneController;
			_initialized = true;
			_gc = GameController.Instance;
			_profile = _gc.Profile;
			_image = GetComponent<Image>();
			_button = GetComponent<Button>();
			Stats = _profile.GetLevelStats(LevelNumber);
			// For example, a Stats.Medal of 2 shows the sprite stored under key 2.
			_image.sprite = MedalToSprite[Stats.Medal];
			_button.onClick.AddListener(() => _mapScript.PlayLevel(this));
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			_mapScript.ShowBubble(this);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			_mapScript.HideBubble();
		}

		public bool IsUnlocked()
		{
			// A level that already has a medal stays unlocked whatever its conditions say.
			return Stats.Medal > 0 || IsUnlockConditionsMet();
		}
		
		private bool IsUnlockConditionsMet()
		{
			var conditions = GetComponents<ILevelUnlockCondition>().ToList();
			// With no condition components the level counts as unlocked.
			if (conditions.Count == 0)
			{
				return true;
			}

			return conditions.TrueForAll(c => c.IsMet());
		}

		public bool IsVisible()
		{
			// Uses the same rule as unlocking: no components means visible, otherwise every
			// condition must be met.
			var conditions = GetComponents<ILevelVisibilityCondition>().ToList();
			if (conditions.Count == 0)
			{
				return true;
			}

			return conditions.TrueForAll(c => c.IsMet());
		}
	}
}
