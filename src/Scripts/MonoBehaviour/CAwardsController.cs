/*
 * Records award completion and shows each newly completed award in a panel, one after another.
 * Progress on a collectable completes every unfinished award of that type whose threshold has been
 * reached. Each completion is saved to the profile and queued, and a single coroutine empties the
 * queue, showing and hiding the panel for each award. Awake must run before any call, since it
 * caches the controller and profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class CAwardsController : MonoBehaviour
    {
        [SerializeField] private AwardPanel _awardPanel;
        [SerializeField] private float _awardPanelShowTime = 5f;

        private GameController _gameController;
        private IPlayerProfile _profile;
        private Coroutine _awardsPanelCoroutine;
        private readonly Queue<AwardType> _awardsToShow = new Queue<AwardType>();

        public void AddAwardCollectableProgress(AwardCollectableType collectableType, int progressAmount = 1)
        {
            _profile.AddCollectable(collectableType, progressAmount);
            // Only awards of this collectable type that are not yet completed are considered.
            var awards = _gameController.AwardsConfig.FindAll(a =>
                a.AwardCollectableType == collectableType && !_profile.IsAwardCompleted(a.Name));

            awards.ForEach(award =>
            {
                // For example, a total of 10 after adding progress completes any award that needs
                // 10 or fewer.
                if (_profile.GetCollectable(collectableType) >= award.CollectableAmount)
                {
                    SetAwardCompleted(award.Name);
                }
            });
        }

        public AwardInfo GetAwardInfo(AwardType type)
        {
            return _gameController.AwardsConfig.Find(a => a.Name == type);
        }

        public void SetAwardCompleted(AwardType type)
        {
            // Unknown award types and awards that are already completed are ignored, so each award
            // is queued at most once.
            if (GetAwardInfo(type) != null && !_profile.IsAwardCompleted(type))
            {
                _profile.SetAwardCompleted(type);
                _awardsToShow.Enqueue(type);
                
                // Only one display coroutine runs at a time, and awards queued while it runs are
                // picked up by its loop.
                if (_awardsPanelCoroutine == null)
                {
                    _awardsPanelCoroutine = StartCoroutine(ShowAwardsPanelCoroutine());
                }
            }
        }

        private void Awake()
        {
            _gameController = GameController.Instance;
            _profile = _gameController.Profile;
        }

        private IEnumerator ShowAwardsPanelCoroutine()
        {
            while (_awardsToShow.Count > 0)
            {
                var awardType = _awardsToShow.Dequeue();
                _awardPanel.SetAward(GetAwardInfo(awardType));
                yield return _awardPanel.Show();
                // Real-time waits keep the timing fixed even when Time.timeScale changes.
                yield return new WaitForSecondsRealtime(_awardPanelShowTime);
                yield return _awardPanel.Hide();
                yield return new WaitForSecondsRealtime(0.3f);
            }
            // Cleared only after the queue is empty, which lets the next completion start a new
            // coroutine.
            _awardsPanelCoroutine = null;
        }
    }
}
