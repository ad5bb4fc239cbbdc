/*
 * Runs a production building that, while its workplace reports work in progress, hands out a fixed
 * bonus resource on a timer and also pays out resource batches dropped at its drop point. Awake
 * ties the workplace's start and stop events to IsWorking and sends drops from a
 * ResourcesDropPoint into a first-in, first-out queue. Update then advances two timers each frame.
 * One turns the oldest queued batch into a level-scaled payout after WorkCycleLength; the other
 * grants BonusResourcesCount every BonusCycleLength. A buff speeds up both timers, and
 * BlockBuilding freezes all progress and interaction until FreeBuilding.
 */
using System.Collections.Generic;
using Interactable;
using UnityEngine;

namespace game
{
    public class YankeeBuilding : MonoBehaviour
    {
        public Sprite BonusResourceSprite;
        public float BonusCycleLength;
        public int BonusResourcesCount;
        public float WorkCycleLength = 5;

        [SerializeField] private BuildingWorkerController _workplace;
        [SerializeField] private InteractableObject _buildingIO;
        [SerializeField] private GameObject BuffIcon;
        [SerializeField] private GameObject BuffParticles;

        /// <summary>
        /// Multiplier on elapsed time for both cycles. It is 2 while the buff is on, so a 5-second
        /// work cycle finishes in 2.5 real seconds.
        /// </summary>
        private float WorkCycleBonusK { get; set; } = 1;

        private CProgressBar _timebar;
        private InteractableObject _workplaceIO;

        public bool IsBlocked { get; private set; }
        public ResourcesDropPoint ResourcesDropPoint { get; private set; }

        private readonly Queue<ResourceList> _bonusResourcesQueue = new Queue<ResourceList>();

        /// <summary>
        /// Scales the bonus-resource amount in each dequeued batch: level 1 gives 1.5x and level 3
        /// gives 2.5x. It is read at payout time, so LevelUp also affects batches already in the
        /// queue.
        /// </summary>
        private float BonusResCoeff => 1 + 0.5f * _buildingLevel;

        private int _buildingLevel = 1;
        private bool IsWorking { get; set; }
        private float _bonusCycleTimePassed;
        private float _workCyclePassedTime;

        public void BlockBuilding()
        {
            // Running interactions are cancelled before interaction is disabled. Timers are not
            // reset; Update only stops advancing them while blocked.
            _workplaceIO.CancelInteraction();
            _buildingIO.CancelInteraction();

            _buildingIO.DisableInteracation();
            _workplaceIO.DisableInteracation();

            IsBlocked = true;
        }

        public void FreeBuilding()
        {
            _buildingIO.EnableInteracation();
            _workplaceIO.EnableInteracation();

            IsBlocked = false;
        }

        public void LevelUp()
        {
            _buildingLevel++;
        }

        public void EnableWorkCycleLengthBuff()
        {
            WorkCycleBonusK = 2f;
            
            BuffIcon.SetActive(true);
            BuffParticles.SetActive(true);
        }

        public void DisableWorkCycleLengthBuff()
        {
            WorkCycleBonusK = 1f;
            
            BuffIcon.SetActive(false);
            BuffParticles.SetActive(false);
        }

        /// <summary>
        /// Accepts a delivery only while the workplace is working and the list has the bonus
        /// resource sprite as a key.
        /// </summary>
        public bool CanTakeResources(ResourceList resourceList)
        {
            return IsWorking && resourceList.ContainsKey(BonusResourceSprite);
        }

        private void Awake()
        {
            _workplaceIO = _workplace.GetComponent<InteractableObject>();
            // The parent object must carry an InteractableObject; its road point becomes the drop
            // location.
            Point parentRoadPoint = transform.parent.GetComponent<InteractableObject>().RoadPoint;
            // AddResourcesOnDrop is set false. Drops reach OnResourcesDropped instead, which
            // queues them for Update to pay out after a work cycle.
            ResourcesDropPoint = new ResourcesDropPoint(parentRoadPoint)
            {
                AddResourcesOnDrop = false
            };
            
            ResourcesDropPoint.OnResourcesDropped.AddListener(OnResourcesDropped);

            _timebar = GetComponentInChildren<CProgressBar>();
            _timebar.gameObject.SetActive(false);

            _workplace.OnBuildingWorkStarted.AddListener(() => { IsWorking = true; });
            _workplace.OnBuildingWorkStopped.AddListener(() => { IsWorking = false; });
        }

        private void Update()
        {
            if (IsBlocked)
            {
                return;
            }

            // The work timer runs only while something is queued; with an empty queue it keeps its
            // partial progress.
            if (IsWorking && _bonusResourcesQueue.Count > 0)
            {
                _workCyclePassedTime += Time.deltaTime * WorkCycleBonusK;
                _timebar.gameObject.SetActive(true);
                _timebar.FillPercentAmount(_workCyclePassedTime / WorkCycleLength);
                if (_workCyclePassedTime >= WorkCycleLength)
                {
                    ResourceList resToGive = _bonusResourcesQueue.Dequeue();
                    // Only the bonus sprite's entry is scaled, rounded to the nearest int: 4 at
                    // level 2 (coefficient 2) becomes 8. Other entries pay out unchanged. Indexing
                    // expects the batch to hold that key, which CanTakeResources checks.
                    resToGive[BonusResourceSprite] = Mathf.RoundToInt(resToGive[BonusResourceSprite] * BonusResCoeff);
                    CLevelController.Instance.AddResources(resToGive, ResourcesDropPoint.Point.Position);
                    _workCyclePassedTime = 0;
                    _timebar.gameObject.SetActive(false);
                }
            }

            // Separately from the queue, a working building yields BonusResourcesCount every
            // BonusCycleLength. Stopping work resets this timer to zero and discards partial
            // progress.
            if (IsWorking)
            {
                _bonusCycleTimePassed += Time.deltaTime * WorkCycleBonusK;
                if (_bonusCycleTimePassed >= BonusCycleLength)
                {
                    _bonusCycleTimePassed = 0;
                    ResourceList resToGive = new ResourceList();
                    resToGive.AddResource(BonusResourceSprite, BonusResourcesCount);
                    CLevelController.Instance.AddResources(resToGive, ResourcesDropPoint.Point.Position);
                }
            }
            else
            {
                _bonusCycleTimePassed = 0;
            }
        }

        private void OnResourcesDropped(ResourceList resList)
        {
            _bonusResourcesQueue.Enqueue(resList);
        }
    }
}
