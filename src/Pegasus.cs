/*
 * Runs a Pegasus that patrols road points and scares workers away until it has been fed enough
 * times at its feeder. Once fed, it grants a resource and disables the feeder. From then on it
 * attacks active enemies whenever it is back in its patrol state. Start builds the waypoints,
 * hooks the feeder's "full" state to PegasusEatState and begins the patrol. Update chooses between
 * scaring workers and starting a fight, but only while PegasusPatrolState is current. The patrol,
 * eat and fight states share MoveWaypoints, CurrentMoveIndex and the speeds stored here.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class Pegasus : CharacterController
    {
        public int CurrentMoveIndex { get; set; }

        public bool InverseMoveDirection { get; set; }
        
        public readonly List<Point> MoveWaypoints = new List<Point>();
        
        public InteractableObject Feeder;

        /// <summary>
        /// Feedings needed before IsFeeded becomes true.
        /// </summary>
        public int TimesToFeed = 3;

        /// <summary>
        /// Seconds assigned as the WorkTime of the feeder's "full" state.
        /// </summary>
        public float FeedTime = 30f;

        public float PatrolSpeed = 2f;
        
        public float RunSpeed = 4f;

        public bool IsFeeded { get; set; }

        public UnityEvent OnFeeded = new UnityEvent();

        public Sprite ResSprite;
        public Transform QuestPoint;
        public Transform QuestRotateTo;
        private int _feededTimes;
        private CUnitController _uc;

        public int FeededTimes
        {
            get => _feededTimes;
            // Reaching TimesToFeed the first time (for example, the third increment with the
            // default of 3) grants one ResSprite resource, fires OnFeeded and disables the feeder;
            // the IsFeeded guard keeps this from repeating.
            set
            {
                _feededTimes = value;
                if (_feededTimes >= TimesToFeed && !IsFeeded)
                {
                    IsFeeded = true;
                    var clc = CLevelController.Instance;
                    clc.AddResources(new ResourceList()
                    {
                        {
                            ResSprite, 1
                        }
                    });
                    OnFeeded.Invoke();
                    Feeder.DisableInteracation();
                }
            }
        }

        public void MoveToQuestPoint()
        {
            // Does nothing when no quest point is assigned.
            if (QuestPoint != null)
            {
                var targetPoint = CWaypoints.Instance.GetNearPoint(QuestPoint.position);
                StateMachine.SetState(new UnicornCoachState(this, targetPoint, QuestRotateTo));
            }
        }

        public void StopForInteraction()
        {
            StopMoving();
            RotateFace();
            StateMachine.SetState(new EmptyState());
        }
        
        /// <summary>
        /// Restarting PegasusPatrolState reuses the stored CurrentMoveIndex, so the patrol
        /// continues where it left off.
        /// </summary>
        public void OnInteractionCompleted()
        {
            StateMachine.SetState(new PegasusPatrolState(this));
        }

        private void Start()
        {
            _uc = CLevelController.Instance.GetUnitController();
            // Graph points are local, so they are converted to world space and snapped to the
            // nearest road point.
            MoveWaypoints.AddRange(GetComponent<Graph>().Points.Select(p =>
                CWaypoints.Instance.GetNearPoint(transform.TransformPoint(p.Point))).ToList());
            Feeder.StatesApi.OnNewCurrentState.AddListener(state =>
            {
                // Starts eating only while the Pegasus is not yet fed.
                if (state.State.StateName == "full" && !IsFeeded)
                {
                    StateMachine.SetState(new PegasusEatState(this));
                }
            });
            Feeder.StatesApi.GetStateByName("full").WorkTime = FeedTime;
            StateMachine.SetState(new PegasusPatrolState(this));
        }

        private void Update()
        {
            // Both branches act only in the patrol state, so eating, fighting and quest moves are
            // never interrupted from here.
            if (StateMachine.CurrentState.GetType() == typeof(PegasusPatrolState) && !IsFeeded)
            {
                UnitController.GetWorkersInZoneWithInterface<IScare>(transform.position, Collider.radius).ForEach(worker =>
                {
                    // Workers heading for the feeder are spared, so they can fill it.
                    if (((IWorker)worker).CurrentTarget != Feeder)
                    {
                        worker.ScareMe();        
                    }
                });    
            }
            else if(StateMachine.CurrentState.GetType() == typeof(PegasusPatrolState) && IsFeeded)
            {
                // Attacks the first active enemy that can be targeted and is not immune to damage.
                var enemy = _uc.GetActiveEnemies()
                    .Find(e => e.CanBeTarget() && !e.Config.IsImmuneToDamage);
                if (enemy != null)
                {
                    StateMachine.SetState(new PegasusFightState(this, enemy));
                }
            }
        }
    }
}
