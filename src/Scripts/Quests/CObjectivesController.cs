/*
 * Creates one UI task entry per objective from the level config and keeps it in sync. Counter
 * changes rewrite the entry's text from the translation key, and an objective that becomes ready
 * hides its entry and plays a sound. When no objective is left unready, the level is marked
 * complete. RevertObjectiveCompletion clears the ready flag and shows the entry again.
 */
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    //Spawn UI DObjects for every DObjective from the List of DObjectives
    public class CObjectivesController : MonoBehaviour
    {
        public GameObject TaskPrefab;
        public AudioClip TaskReady;
        public Transform TasksLayout;
        
        private readonly List<CObjective> _objectives = new List<CObjective>();
        private readonly Dictionary<CObjective, GameObject> _objectiveToUiObjectDict = new Dictionary<CObjective, GameObject>();
        private AudioSource _audioSource;
        private GameController _gameController;
        private TextReplaceController _textReplaceController;

        private void Awake()
        {
            _gameController = GameController.Instance;

            _textReplaceController = _gameController.GetTextReplaceController();
            _audioSource = _gameController.GetSoundManager().AttachSfxAudioSource(gameObject);
        }

        private void Start()
        {
            List<CObjective> objectivesList = CLevelController.Instance.GetLevelConfig().Objectives;
            _objectives.AddRange(objectivesList);
            _objectives.ForEach(InitObjective);
        }

        private void InitObjective(CObjective objective)
        {
            // The entry is created and listeners are attached before objective.Init, so the first
            // counter that Init publishes already updates the text.
            _objectiveToUiObjectDict[objective] = Instantiate(TaskPrefab, TasksLayout);
            objective.OnObjectiveCounterChange.AddListener((counter) =>
                _objectiveToUiObjectDict[objective].GetComponentInChildren<Text>(true).text = _textReplaceController.GetTextWithParameter(objective.TranslationKey, counter));
            objective.OnObjectiveReady.AddListener(() =>
            {
                CompleteObjective(objective);
            });
            objective.Init();
        }

        private void CompleteObjective(CObjective objective)
        {
            _objectiveToUiObjectDict[objective].SetActive(false);
            _gameController.GetSoundManager().StartSound(this, _audioSource, TaskReady);
            
            // This runs on every completion, so the level completes with the last objective to
            // become ready.
            if (_objectives.FindAll(o => !o.IsReady).Count == 0)
                CLevelController.Instance.SetLevelComplete();
        }

        public void RevertObjectiveCompletion(CObjective objective)
        {
            objective.UndoComplete();
            _objectiveToUiObjectDict[objective].SetActive(true);
        }
    }
}
