/*
 * One tutorial hint: a panel (the first child) with optional localized text and arrows pointing at
 * target objects. It is driven by GameEventTrigger components on the same object. InitListeners
 * splits those triggers into show and hide sets and initializes the show set. The controller
 * checks IsUncompletedShowTriggersExists to see if the hint is ready, then runs Show. Show
 * displays the panel and arrows and polls until the hide triggers fire or time runs out. Hide
 * closes everything, sets IsShown and raises OnHintCompletedEvent, which other triggers can chain
 * on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace game
{
    public class CTutorialHint : MonoBehaviour
    {
        [HideInInspector]
        public UnityEvent OnHintCompletedEvent = new UnityEvent();
        public List<GameObject> ObjectsToPoint = new List<GameObject>();
        /// <summary>
        /// 0 means every show trigger must fire; a positive value means that many fired triggers
        /// are enough.
        /// </summary>
        public int MinimumTriggersRequired;
        public int MinimumHideTriggersRequired;
        public CTutorialArrow TutorialArrowPrefab;
        public bool GenerateText = true;
        public bool DisableForEasyMode;
        public bool PointToDynamicObject;
        public float CustomShowTime;

        private int _triggeredEventsCount;

        private float _timeActive;
        private float _showTime;

        private List<GameEventTrigger> _triggersToShow = new List<GameEventTrigger>();
        private List<GameEventTrigger> _triggersToHide = new List<GameEventTrigger>();
        private readonly List<CTutorialArrow> _tutorialArrows = new List<CTutorialArrow>();

        private Text _text;


        public bool IsShown
        {
            get { return _isShown; }
        }

        private bool _isShown;

        /// <summary>
        /// With MinimumTriggersRequired 2 and three show triggers, the hint is ready once any two
        /// have fired. With 0, all must fire, and a hint with no show triggers is ready at once.
        /// </summary>
        public bool IsUncompletedShowTriggersExists()
        {
            if (MinimumTriggersRequired > 0)
            {
                return _triggersToShow.Count(t => t.CheckIfTriggered()) < MinimumTriggersRequired;
            }

            return _triggersToShow.Find(t => !t.CheckIfTriggered()) != null;
        }

        public IEnumerator Show(float messageShowTime)
        {
            // Hide triggers are initialized only when the hint is shown, while show triggers are
            // initialized in InitListeners.
            foreach (GameEventTrigger trigger in _triggersToHide)
            {
                trigger.Init();
            }

            // A positive CustomShowTime overrides the controller's show time.
            _showTime = CustomShowTime > 0 ? CustomShowTime : messageShowTime;
            transform.GetChild(0)
                .gameObject.SetActive(true);

            GameController gameController = GameController.Instance;

            if (GenerateText)
            {
                _text = GetComponentInChildren<Text>();

                // The key comes from the level number and this hint's 1-based sibling position:
                // the third child in level 4 reads Tutorial4_3. Reordering hints in the hierarchy
                // changes their text.
                var tutorialKey = $"Tutorial{gameController.CurrentLevelNumber}_{transform.GetSiblingIndex() + 1}";

                _text.text = gameController.GetTextReplaceController().GetTextByKey(tutorialKey);
            }
            
            InitArrows();

            // Polls once per frame and adds scaled delta time, so paused time does not count
            // toward the limit. _isShown is checked after the hide triggers, so a Hide from them,
            // from InitArrows or from OffTutorial ends the loop.
            while (_timeActive < _showTime)
            {
                if (CheckHideTriggers())
                {
                    Hide();
                }

                if (_isShown)
                {
                    yield break;
                }

                _timeActive += Time.deltaTime;
                yield return null;
            }

            // Timing out hides the hint in the same way its hide triggers do.
            Hide();
        }

        public void SetObjectToPoint(GameObject obj)
        {
            ObjectsToPoint = new List<GameObject> { obj };
        }

        public void Hide()
        {
            transform.GetChild(0)
                .gameObject.SetActive(false);
            
            _tutorialArrows.ForEach(arrow => arrow.gameObject.SetActive(false));
            
            // Setting this flag ends Show's loop and counts the hint as done for the controller.
            _isShown = true;
            
            OnHintCompletedEvent.Invoke();
        }

        /// <summary>
        /// Collects the objects recorded by show triggers and skips triggers that have none.
        /// </summary>
        public List<GameObject> GetDynamicObjects()
        {
            List<GameObject> dynamicObjects = new List<GameObject>();
            
            foreach (var trigger in _triggersToShow)
            {
                if (trigger.GetDynamicObject() != null)
                {
                    dynamicObjects.Add(trigger.GetDynamicObject());
                }
            }

            return dynamicObjects;
        }

        /// <summary>
        /// With no hide triggers, the hint can end only by timing out. Otherwise, if
        /// MinimumHideTriggersRequired is positive, that many fired triggers are enough; if not,
        /// all must fire.
        /// </summary>
        private bool CheckHideTriggers()
        {
            if (_triggersToHide.Count == 0)
            {
                return false;
            }

            if (MinimumHideTriggersRequired > 0)
            {
                return _triggersToHide.Count(t => t.CheckIfTriggered()) >= MinimumHideTriggersRequired;
            }

            return _triggersToHide.All(t => t.CheckIfTriggered());
        }
        
        private void InitArrows()
        {
            // Dynamic mode replaces the configured targets with the objects gathered by the show
            // triggers.
            if (PointToDynamicObject)
            {
                ObjectsToPoint = GetDynamicObjects();
            }

            foreach (GameObject obj in ObjectsToPoint)
            {
                // A missing or inactive target, or a hint disabled for easy difficulty, hides the
                // whole hint at once. Any arrows already made for earlier targets are hidden as
                // well.
                var disableTutorial = DisableForEasyMode && GameController.Instance.Profile.Difficulty == DIFFICULTY_NAMES.EASY;
                if (obj == null || !obj.activeSelf || disableTutorial)
                {
                    Hide();
                    return;
                }

                // Arrows are parented next to the hint rather than under its panel. They are kept
                // in _tutorialArrows so Hide can deactivate them.
                var arrow = Instantiate(TutorialArrowPrefab, transform.parent);
                arrow.Initialize(obj);
                
                _tutorialArrows.Add(arrow);
            }
        }

        public void InitListeners()
        {
            // The HideTrigger flag splits this object's triggers. Calling this again rebuilds both
            // lists and reinitializes the show set.
            List<GameEventTrigger> triggers = GetComponents<GameEventTrigger>().ToList();

            _triggersToShow = triggers.FindAll(t => !t.HideTrigger);
            _triggersToHide = triggers.FindAll(t => t.HideTrigger);

            foreach (GameEventTrigger trigger in _triggersToShow)
            {
                trigger.Init();
            }
        }

        /// <summary>
        /// Editor gizmo preview. It outlines the panel in world units (pixel size divided by the
        /// canvas reference pixels per unit) and draws a line and a sphere to each target.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            RectTransform rect = transform.GetChild(0).GetComponent<RectTransform>();
            Canvas canvas = GetComponentInParent<Canvas>();
            float width = rect.rect.width / canvas.referencePixelsPerUnit;
            float height = rect.rect.height / canvas.referencePixelsPerUnit;
            Gizmos.DrawWireCube(rect.transform.position, new Vector3(width, height, 1));

            foreach (var obj in ObjectsToPoint)
            {
                Gizmos.DrawLine(rect.transform.position, obj.transform.position);
                Gizmos.DrawSphere(obj.transform.position, 0.2f);
            }
        }
    }
}
