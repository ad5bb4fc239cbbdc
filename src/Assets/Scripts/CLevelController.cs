/*
 * Runs one level: it holds the player's resources and the level's interactable objects, and it
 * plays the level from intro to result panel. Awake gathers the scene's controllers and objects,
 * and Start runs LevelStartCoroutine: music, danger map, an optional intro lock, dialog, cutscene,
 * initial workers and start resources, then a mouse click. During play, AddResources, PayPrice and
 * ApplyAllResourceBonuses change the shared Resources list and raise OnResourceCountChange.
 * SetLevelComplete runs only once; it grants awards and then runs ShowLevelResultPanel, which
 * fills LevelData and shows its score.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CardGame;
using DG.Tweening;
using Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace game
{
	/// <summary>
	/// Singleton level controller. Instance is set in Awake, so other components should read it
	/// only from Start onward.
	/// </summary>
	public class CLevelController : MonoBehaviour, ISerializationCallbackReceiver, IPlayerResourcesInterface, ICheat
	{
		/// <summary>
		/// Seconds that ShowLevelResultPanel waits after the end dialog and fireworks before it
		/// fills and shows the result panel.
		/// </summary>
		private const float LevelResultWaitTime = 3f;

		/// <summary>
		/// ApplyAwards reads these by index: 0 with the food awards, 1 with wood, 2 with gold and 3
		/// with mana. OnAfterDeserialize copies the array into the static
		/// ResourceList.BaseResources.
		/// </summary>
		public Sprite[] BaseResources;

		public static  CLevelController Instance { get; private set; }
		
		public WeatherController WeatherController { get; private set; }
		
		public BonusesController BonusesController{ get; private set; }

		[HideInInspector] public EnemyEvent OnEnemyDefeated = new EnemyEvent();

		[HideInInspector] public UnityEvent OnSandwatchUse = new UnityEvent();

		public AudioClip EndLevelClip;

		public CIncomeText IncomeTextPrefab;
		public Transform IncomeParent;
		public GameObject DefaultCheckMark;

		public InteractableObject StunInteractablePrefab;

		public InteractableObject StonedInteractablePrefab;

		public InteractableObject FrozenInteractablePrefab;

		public InteractableObject SandInteractablePrefab;

		public InteractableObject WerewolfCursePrefab;
		
		public GameObject WorkerTeleportPrefab;
		
		public GameObject SkipCutsceneButton;

		/** ресурсы игрока */
		public ResourceList Resources { get; private set; }
		
		[HideInInspector]
		public UnityEvent OnResourceCountChange;

		[HideInInspector]
		public UnityEvent OnRoadDangerChange;
		
		/// <summary>
		/// Flat per-resource income bonus that ApplyAllResourceBonuses adds after the percent
		/// bonus. Awake creates it empty.
		/// </summary>
		private ResourceList _bonusIncomeResource;
		
		/// <summary>
		/// Per-resource percent income bonus that ApplyAllResourceBonuses uses. For example, a
		/// value of 20 multiplies income by 1.2, with integer rounding down.
		/// </summary>
		private ResourceList _bonusIncomeResourcePercent;

		[HideInInspector]
		public UnityEvent OnLevelFinished;

		[HideInInspector]
		public UnityEvent OnLevelStarted;

		/** объекты, расположенные на уровне */
		private readonly List<InteractableObject> _levelObjects = new List<InteractableObject>();

		/// <summary>
		/// ResourcesCollected grows in AddResources as the level is played. The other fields are
		/// filled in ShowLevelResultPanel just before the panel is shown.
		/// </summary>
		private readonly LevelData _levelData = new LevelData();

		private AudioSource _audioSource;
		
		[HideInInspector]
		public CBubble Bubble;

		private CLevelResult _levelResultPanel;

		/// <summary>
		/// Guard that makes SetLevelComplete take effect only on its first call.
		/// </summary>
		private bool _isLevelComplete;

		/// <summary>
		/// Set by SkipCutscene and read by the cutscene loop in LevelStartCoroutine. Nothing resets
		/// it.
		/// </summary>
		private bool _isCutsceneSkipped;

		private GameObject _dangerousObjectArrow;

		private Coroutine _dangerArrowCoroutine;

		private CSceneManager _sceneManager;

		private CSoundManager _soundManager;

		private CDialog _dialogPanel;

		private CLevelConfig _levelConfig;

		private CObjectivesController _objectivesController;

		private CUnitController _unitController;

		private GameController _gameController;

		/// <summary>
		/// Spends one unit of res. Only if that payment succeeds does it add award progress, freeze
		/// the timer and raise OnSandwatchUse. The freeze length is 10 seconds plus the bonus, so a
		/// bonus of 5 gives 15.
		/// </summary>
		public void ApplyTimeFreeze(Sprite res)
		{
			float addValue = 10f + BonusesController.GetTimeFreezeBonus();

			LevelTimer timer = LevelTimer.Instance;

			ResourceList resourceList = new ResourceList();
			resourceList.AddResource(res, 1);
			if (PayPrice(resourceList))
			{
				_gameController.GetAwardsController().AddAwardCollectableProgress(AwardCollectableType.CLOCK_X_USAGES, 1);
				timer.FreezeTimer(addValue);
				OnSandwatchUse.Invoke();
			}
		}

		public void OnIceSphereReceived(Sprite sprite)
		{
			// Swaps which stick child of the wife worker is shown: palka_02 is hidden and palka_01
			// is shown. The paths must match the worker's hierarchy exactly.
			var wife = _unitController.GetWorkerByType(E_PEOPLE_TYPE.E_WIFE);
			var stick2 = wife.transform.Find("image/palka_02");
			stick2.gameObject.SetActive(false);
			var stick = wife.transform.Find("image/palka_01");
			stick.gameObject.SetActive(true);
		}

		/// <summary>
		/// Получение объекта на уровне по его тегу
		/// </summary>
		/// <param name="tagName">Тег объекта</param>
		/// <param name="exactMatch">True - полное соответствие тега, False - тег только частично удовлетворяет условию </param>
		/// <returns></returns>
		public List<InteractableObject> QueryInteractableObjectsByTag(string tagName, bool exactMatch = true)
		{
			// With exactMatch false, the match is a case-sensitive substring test, so "tree" also
			// matches a tag such as "tree_big".
			return this._levelObjects.FindAll(o => exactMatch ? o.Tag == tagName : o.Tag.Contains(tagName));
		}
		
		/// <summary>
		/// Отображает добычу ресурса. Стартует анимацию с позиции pos
		/// </summary>
		/// <param name="resSprite">спрайт ресурса</param>
		/// <param name="count">количество ресурса</param>
		/// <param name="pos">позиция анимации</param>
		public void ShowIncomeText(Sprite resSprite, int count, Vector3 pos)
		{
			if (count == 0)
			{
				//не показываем нулевую добычу
				return;
			}

			// The true argument keeps the world position while the text is parented under
			// IncomeParent. Show then animates from pos.
			CIncomeText text = Instantiate(IncomeTextPrefab, IncomeParent, true);
			StartCoroutine(text.Show(count, resSprite, pos, true));
		}

		public CLevelConfig GetLevelConfig()
		{
			return _levelConfig;
		}

		public CObjectivesController GetObjectivesController()
		{
			return this._objectivesController;
		}

		public CUnitController GetUnitController()
		{
			return this._unitController;
		}

		/// <summary>
		/// Each amount is added both to Resources and to the level's ResourcesCollected score
		/// counter. No bonus is applied here; ApplyAllResourceBonuses is a separate step. Listeners
		/// are told before any income text appears, and text is shown only for resources that
		/// ResourceList.IsNeedShow accepts.
		/// </summary>
		public void AddResources(ResourceList res, Vector3 incomeTextPos)
		{
			foreach (KeyValuePair<Sprite, int> pair in res)
			{
				this._levelData.ResourcesCollected += pair.Value;
				this.Resources.AddResource(pair.Key, pair.Value);
			}

			this.OnResourceCountChange.Invoke();

			var toChange = res.Where(r => ResourceList.IsNeedShow(r.Key));
			{
				foreach (var pair in toChange)
					this.ShowIncomeText(pair.Key, pair.Value, incomeTextPos);
			}
		}

		public void AddResources(ResourceList res)
		{
			// Income text for this overload starts at the unit controller's door position.
			this.AddResources(res, this._unitController.DoorPosition);
		}

		public void ChangeDanger()
		{
			// Reachable waypoints are marked again from the door before the event fires, so
			// OnRoadDangerChange listeners see the updated map.
			CWaypoints.Instance.MarkAllReachablePointFrom(this._unitController.DoorPoint);

			this.OnRoadDangerChange.Invoke();
		}

		/// <summary>
		/// Ends the level: it stops the timer, hides any tutorial, plays the end clip, raises the
		/// config's end event, hides the hint bubble and checks awards. Awards are checked here,
		/// before the result coroutine starts, so they see the resources as they stand at the
		/// moment of completion.
		/// </summary>
		public void SetLevelComplete()
		{
			if (this._isLevelComplete)
			{
				return;
			}
			
			this._isLevelComplete = true;
			LevelTimer.Instance.StopTimer();
			// отключить туториал, если был
			CTutorialControl tutor = FindObjectOfType<CTutorialControl>();
			if (tutor)
			{
				tutor.gameObject.SetActive(false);
			}
			_soundManager.StartSound(this, _audioSource, EndLevelClip, 0);
			
			_levelConfig.EndLevelEvent.Invoke();

			
			this.Bubble.HideBubble();
			this.ApplyAwards();
			
			StartCoroutine(ShowLevelResultPanel(LevelResultWaitTime));
		}

		/// <summary>
		/// Each award is checked only if GetAwardInfo returns info for it. A plain X award needs
		/// the amount on hand at the end. An X_ON_LEVEL_Y award also needs the current level number
		/// to equal the award's IntParam.
		/// </summary>
		private void ApplyAwards()
		{
			var awardsController = this._gameController.GetAwardsController();
			var foodAward = awardsController.GetAwardInfo(AwardType.FOOD_X);
			var foodOnLevelAward = awardsController.GetAwardInfo(AwardType.FOOD_X_ON_LEVEL_Y);
			if (foodAward != null && this.Resources[this.BaseResources[0]] >= foodAward.CollectableAmount)
			{
				awardsController.SetAwardCompleted(AwardType.FOOD_X);
			}

			if (foodOnLevelAward != null && this.Resources[this.BaseResources[0]] >= foodOnLevelAward.CollectableAmount &&
				this._gameController.CurrentLevelNumber == foodOnLevelAward.IntParam)
			{
				awardsController.SetAwardCompleted(AwardType.FOOD_X_ON_LEVEL_Y);
			}

			var goldAward = awardsController.GetAwardInfo(AwardType.GOLD_X);
			var goldOnLevelAward = awardsController.GetAwardInfo(AwardType.GOLD_X_ON_LEVEL_Y);
			if (goldAward != null && this.Resources[this.BaseResources[2]] >= goldAward.CollectableAmount)
			{
				awardsController.SetAwardCompleted(AwardType.GOLD_X);
			}

			if (goldOnLevelAward != null && this.Resources[this.BaseResources[2]] >= goldOnLevelAward.CollectableAmount &&
				this._gameController.CurrentLevelNumber == goldOnLevelAward.IntParam)
			{
				awardsController.SetAwardCompleted(AwardType.GOLD_X_ON_LEVEL_Y);
			}

			var manaAward = awardsController.GetAwardInfo(AwardType.MANA_X);
			var manaOnLevelAward = awardsController.GetAwardInfo(AwardType.MANA_X_ON_LEVEL_Y);
			if (manaAward != null && this.Resources[this.BaseResources[3]] >= manaAward.CollectableAmount)
			{
				awardsController.SetAwardCompleted(AwardType.MANA_X);
			}

			if (manaOnLevelAward != null && this.Resources[this.BaseResources[3]] >= manaOnLevelAward.CollectableAmount &&
				this._gameController.CurrentLevelNumber == manaOnLevelAward.IntParam)
			{
				awardsController.SetAwardCompleted(AwardType.MANA_X_ON_LEVEL_Y);
			}

			var woodAward = awardsController.GetAwardInfo(AwardType.WOOD_X);
			if (woodAward != null && this.Resources[this.BaseResources[1]] >= woodAward.CollectableAmount)
			{
				awardsController.SetAwardCompleted(AwardType.WOOD_X);
			}

			var cutWoodOnLevel = awardsController.GetAwardInfo(AwardType.CUT_X_WOOD_LEVEL_Y);
			if (cutWoodOnLevel != null && this._gameController.CurrentLevelNumber == cutWoodOnLevel.IntParam)
			{
				var trees = this.QueryInteractableObjectsByTag("tree");
				// Trees in the "grow" state are the ones counted as cut.
				var cuttedTreesCount = trees.Count(t => t.StatesApi.CurrentStateData.StateName == "grow");
				if (cuttedTreesCount >= cutWoodOnLevel.CollectableAmount)
				{
					awardsController.SetAwardCompleted(AwardType.CUT_X_WOOD_LEVEL_Y);
				}
			}

			var workersAward = awardsController.GetAwardInfo(AwardType.WORKERS_X);
			var workers = this._unitController.GetWorkers();
			var workerCount = workers.Count(w => w.WorkerType == E_PEOPLE_TYPE.E_WORKER);
			var mercenariesCount = workers.Count(w => w.WorkerType == E_PEOPLE_TYPE.E_MERCENARY);
			// This total counts only workers and mercenaries, while WORKERS_X_LEVEL_Y below counts
			// every worker type.
			if (workersAward != null && workerCount + mercenariesCount >= workersAward.CollectableAmount)
			{
				awardsController.SetAwardCompleted(AwardType.WORKERS_X);
			}

			var workersOnLevelAward = awardsController.GetAwardInfo(AwardType.WORKERS_X_LEVEL_Y);
			if (workersOnLevelAward != null && this._gameController.CurrentLevelNumber == workersOnLevelAward.IntParam &&
				this._unitController.GetWorkers().Count >= workersOnLevelAward.CollectableAmount)
			{
				awardsController.SetAwardCompleted(AwardType.WORKERS_X_LEVEL_Y);
			}
		}

		/** проверяет, достаточно ли на уровне ресурсов для выполнения ресурсной операции */
		public bool EnoughResources(ResourceList price)
		{
			// An empty price is always affordable.
			if (price.IsEmpty())
			{
				return true;
			}
			
			foreach (Sprite sprite in price.Keys)
			{

				// A resource the player has never held counts as 0. For example, with 3 wood
				// against a price of 5 wood, the method returns false.
				int playerRes = this.Resources.ContainsKey(sprite) ? this.Resources[sprite] : 0;
				if (playerRes < price[sprite])
				{
					return false;
				}
			}

			return true;
		}

		/** проверяет, достаточно ли на уровне данного ресурса для выполнения */
		public bool EnoughResource(Sprite sprite, int count)
		{
			// Unlike EnoughResources, a resource with no entry returns false even when count is 0.
			if (this.Resources.ContainsKey(sprite))
			{
				return this.Resources[sprite] >= count;
			}

			return false;
		}

		public GameObject GetResourceCell(Sprite res)
		{
			return GetComponentInChildren<ResourcesPanel>().GetResourceCell(res);
		}
		
		/** выдает список ресурсов, которые игрок должен докупить для расходной операции */
		public ResourceList LackingResources(ResourceList price)
		{
			// Gives the shortfall for each resource. For example, a price of 5 wood with 3 held
			// yields wood 2. A resource the player has enough of is left out.
			ResourceList lackingResources = new ResourceList();
			
			foreach (Sprite sprite in price.Keys)
			{

				int playerRes = this.Resources.ContainsKey(sprite) ? this.Resources[sprite] : 0;
				if (playerRes < price[sprite])
				{
					lackingResources.Add(sprite, price[sprite] - playerRes);
				}
			}

			return lackingResources;
		}

		/** выдает количество ресурса, принадлежащего игроку */
		public int GetResourceCount(Sprite sprite)
		{
			if (!this.Resources.ContainsKey(sprite))
			{
				return 0;
			}

			return this.Resources[sprite];
		}

		/** пытается оплатить определенное количество ресурсов у игрока и возвращает true в случае успеха */
		public bool PayPrice(ResourceList price)
		{
			// All-or-nothing: nothing is removed unless the whole list is affordable.
			if (!this.EnoughResources(price))
			{
				return false;
			}
			
			this.Resources.RemResourceList(price);
			this.OnResourceCountChange.Invoke();

			return true;
		}

		/// <summary>
		/// Works on a copy, so the caller's list is left unchanged; null gives an empty list. The
		/// percent bonus is applied first and the flat bonus second, and the flat bonus only goes
		/// to resources whose amount is still positive. For example, 7 gold with 20% and +2 gives
		/// 7*120/100 = 8, then 10.
		/// </summary>
		public ResourceList ApplyAllResourceBonuses(ResourceList income)
		{
			if (income == null)
				return new ResourceList();
			
			var result = income.Copy();
			
			foreach(var key in this._bonusIncomeResourcePercent.Keys.Where(key => result.ContainsKey(key)))
			{
				result[key] = result[key] * (this._bonusIncomeResourcePercent[key] + 100) / 100;
			}
			
			foreach(var key in this._bonusIncomeResource.Keys.Where(key => result.ContainsKey(key) && result[key] > 0))
			{
				result[key] += this._bonusIncomeResource[key];
			}
			
			return result;
		}

		/// <summary>
		/// Cheat hook that completes the level at once.
		/// </summary>
		public void NumPadEnterCheat()
		{
			this.SetLevelComplete();
		}
		
		public void ShowDanger(Point dangerPoint)
		{
			// Only the first object on the point with a positive DangerWeight raises its alarm. If
			// none has one, nothing happens.
			var dangerousObj = dangerPoint.Objects.ToList().Find(obj => obj.DangerWeight > 0);
			if (dangerousObj != null)
			{
				dangerousObj.StartAlarm();
			}
		}

		public void SkipCutscene()
		{
			_isCutsceneSkipped = true;
		}

		/// <summary>
		/// The order matters. _sceneManager must be set before StoreAllInteractableObjectsOnScene
		/// reads the active scene, and the level prefab must contain at least one CLevelResult,
		/// even an inactive one, or the [0] index fails.
		/// </summary>
		private void Awake()
		{
			Instance = this;
			this._gameController = GameController.Instance;
			this._sceneManager = this._gameController.GetSceneManager();
			this._soundManager = this._gameController.GetSoundManager();
			this._dialogPanel = this.GetComponentInChildren<CDialog>(true);
			
			//сразу скрываем результат уровня. Этот компонент присутствует по умолчанию на префабе уровня!
			this._levelResultPanel = this.GetComponentsInChildren<CLevelResult>(true)[0];
			
			this._levelConfig = CLevelConfig.Instance;
			this._unitController = CUnitController.Instance;
			this._objectivesController = this.GetComponentInChildren<CObjectivesController>();
			this.BonusesController = GetComponent<BonusesController>();
			this.WeatherController = GetComponent<WeatherController>();

			GetComponent<Canvas>().worldCamera = Camera.main;
			
			//Чтобы можно было обращаться к объектам через API, сохраняем ссылки на объекты при старте.
			this.StoreAllInteractableObjectsOnScene();

			// Resources starts empty each level. Start resources are added later in
			// LevelStartCoroutine.
			this.Resources = new ResourceList(new int[0]);
			this._bonusIncomeResource = new ResourceList();
			this._bonusIncomeResourcePercent = new ResourceList();

			this._audioSource = this._soundManager.AttachSfxAudioSource(this.gameObject);
			
			//получаем ссылку на компонент облачка с подсказкой
			this.Bubble = GetComponentInChildren<CBubble>();
		}

		private void LockInterface(bool isLocked)
		{
			// The ui_lock child is optional; if it is missing, the call does nothing.
			transform.Find("ui_lock")?.gameObject.SetActive(isLocked);
		}

		private void Start()
		{
			// Bonuses are applied in Start, after every Awake has run, and before the start
			// sequence begins.
			this.BonusesController.ApplyBonuses();
			StartCoroutine(LevelStartCoroutine());
		}

		/// <summary>
		/// Runs the level intro in order: music and danger marking first, then an optional timed UI
		/// lock for the intro animation, the start dialog and a short pause. Next comes an optional
		/// skippable cutscene, then initial workers, start resources and the config start event.
		/// OnLevelStarted is raised only after the first left mouse click.
		/// </summary>
		private IEnumerator LevelStartCoroutine()
		{
			this._soundManager.StartMusicClip(this._levelConfig.MusicClipName);
			this.ChangeDanger();

			if (_levelConfig.LevelStartAnimationTimeout > 0)
			{
				LockInterface(true);
				yield return new WaitForSeconds(_levelConfig.LevelStartAnimationTimeout);
				LockInterface(false);

			}
			
			_dialogPanel?.PlayDialog(_levelConfig.StartDialog);
			// позволить модельке Оливии подойти к двери
			yield return new WaitForSeconds(0.1f);

			//Если указана сцена с кат-сценой, то воспроизводим ее
			if (_levelConfig.CutsceneDirector != null)
			{
				LockInterface(true);
				SkipCutsceneButton.SetActive(true);
				_levelConfig.CutsceneDirector.Play();

				double cutsceneDuration = _levelConfig.CutsceneDirector.duration;
				float timePassed = 0;

				// Time is counted with scaled deltaTime, so the wait ends when the director's
				// duration has passed or when SkipCutscene is called.
				while (timePassed < cutsceneDuration && !_isCutsceneSkipped)
				{
					timePassed += Time.deltaTime;
					yield return null;
				}
				
				// Moving to the end and calling Evaluate applies the cutscene's final frame before
				// Stop, whether it finished or was skipped.
				_levelConfig.CutsceneDirector.time = cutsceneDuration;
				_levelConfig.CutsceneDirector.Evaluate();
				_levelConfig.CutsceneDirector.Stop();
				SkipCutsceneButton.SetActive(false);
				LockInterface(false);
			}
			
			//'Зажигаем костры' воркеров
			this._unitController.CreateInitialWorkers();
			
			// Start resources go through AddResources, so they also count toward
			// ResourcesCollected.
			this.AddResources(this._levelConfig.StartResources);

			this._levelConfig.StartLevelEvent.Invoke();

			
			//ждем нажатия кнопки мыши, чтобы начать уровень
			while (!Input.GetMouseButtonDown(0))
			{
				yield return null;
			}

			this.OnLevelStarted.Invoke();

		}

		/// <summary>
		/// OnLevelFinished is raised at once. The end animation lock, end dialog, fireworks and the
		/// wait of time seconds follow, and the level stats are read only after that.
		/// </summary>
		private IEnumerator ShowLevelResultPanel(float time)
		{
			this.OnLevelFinished.Invoke();

			if (_levelConfig.LevelEndAnimationTimeout > 0)
			{
				LockInterface(true);
				yield return new WaitForSeconds(_levelConfig.LevelEndAnimationTimeout);
				LockInterface(false);
			}
			
			_dialogPanel?.PlayDialog(_levelConfig.EndDialog);
			
			transform.Find("fireworks")?.gameObject.SetActive(true);

			if (time > 0)
			{
				yield return new WaitForSeconds(time);
			}

			// The timer's elapsed time is rounded to whole seconds.
			_levelData.LevelTime = Mathf.RoundToInt(LevelTimer.Instance.GameMainTimer);
			_levelData.Medal = LevelTimer.Instance.CurrentMedal;
			_levelData.BuildingsBuild = CalcBuiltBuildings();
			_levelData.UpgradesCount = CalcUpgradesCount();

			_levelResultPanel.Show(_levelData);
		}
		
		/// <summary>
		/// Counts objects with one of these tags whose state is not "build". An object with no
		/// current state data also counts as built.
		/// </summary>
		private int CalcBuiltBuildings()
		{
			var targetsObjectsTags = new List<string>
			{
				"mill", "house", "tower", "dog_house", "barrack", "factory", "druid_temple", "lumbercamp",
				"raven_nest", "carpet_base"
			};

			return _levelObjects.Count(o =>
				targetsObjectsTags.Contains(o.Tag) && o.StatesApi.CurrentStateData?.StateName != "build");
		}

		private int CalcUpgradesCount()
		{
			// Sums the upgrade levels of every UpgradeCounter in the scene; negative levels count
			// as 0.
			return FindObjectsOfType<UpgradeCounter>().Select(b => Mathf.Max(0, b.UpgradeLevel))
				.Sum();
		}

		public void OnAfterDeserialize()
		{
			// Publishes the base sprites to the static ResourceList.BaseResources each time the
			// component is deserialized.
			ResourceList.BaseResources = this.BaseResources;
		}

		public void OnBeforeSerialize()
		{
		}

		/// <summary>
		/// Includes inactive objects, but only those under root objects of the active scene.
		/// </summary>
		private void StoreAllInteractableObjectsOnScene()
		{
			Scene scene = this._sceneManager.ActiveScene;
	        GameObject[] rootObjects = scene.GetRootGameObjects();

	        foreach (GameObject rootObject in rootObjects)
	        {
		        this._levelObjects.AddRange(rootObject.GetComponentsInChildren<InteractableObject>(true));
	        }
		}
	}

	/// <summary>
	/// Level statistics for the result panel, with the score derived from them.
	/// </summary>
	public class LevelData
	{
		private const int PointsPerResource = 5; // 5 очков за каждую единицу ресурса, которые были собраны игроком на уровне
		private const int PointsPerBuilding = 1000; // 1000 очков за каждое здание, которое было построено на уровне
		private const int PointsPerUpgrade = 500; // 500 очков за каждый апгрейд, который был сделан на уровне
		
		// количество собранных ресурсов
		public int ResourcesCollected;

		public int BuildingsBuild;

		public int UpgradesCount;

		public float LevelTime;
		public int Medal;

		/// <summary>
		/// Only medals 2 and 3 give points, 3000 and 10000; any other value gives 0. LevelTime has
		/// no effect on the score. For example, 100 resources, medal 2, 3 buildings and 1 upgrade
		/// give 500+3000+3000+500 = 7000.
		/// </summary>
		public int Score
		{
			get
			{
				int medalPoints = 0;
				switch (Medal)
				{
				case 2:
					medalPoints = 3000;
					break;
				case 3:
					medalPoints = 10000;
					break;
				}

				var buildingPoints = BuildingsBuild * PointsPerBuilding;

				var upgradePoints = UpgradesCount * PointsPerUpgrade;

				return ResourcesCollected * PointsPerResource + medalPoints + buildingPoints + upgradePoints;
			}
		}
	}
}
