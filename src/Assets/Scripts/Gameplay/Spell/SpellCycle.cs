/*
 * Runs a repeating timer that fires OnRestore every CycleLength seconds, and by default OnRestore
 * puts each target object back into its manual time state. Targets are the inspector list plus,
 * added in Awake, every scene object carrying TargetTag. A child progress bar shows how much of
 * the cycle has passed.
 */
using System.Collections.Generic;
using System.Linq;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class SpellCycle : MonoBehaviour
    {
        public float CycleLength;
        public List<InteractableObject> TargetObjects;
        public string TargetTag;
        
        public UnityEvent OnRestore = new UnityEvent();
    
        private CProgressBar _progressBar;
        private Coroutine _coroutine;
        private float _timePassed;
    
        private void Awake()
        {
            _progressBar = GetComponentInChildren<CProgressBar>();
        
            OnRestore.AddListener(Restore);

            if (!string.IsNullOrEmpty(TargetTag))
            {
                TargetObjects.AddRange(
                    GameObject.FindGameObjectsWithTag(TargetTag)
                        .Select(obj => obj.GetComponent<InteractableObject>()));
            }
        }

        private void Restore()
        {
            TargetObjects.ForEach(o =>
            {
                o.ActivateManualTimeState();
            });
        }

        private void Update()
        {
            _timePassed += Time.deltaTime;

            // With CycleLength 10 and _timePassed reaching 10.02, the timer drops to 0, the
            // overshoot is discarded, and the bar shows empty in the same frame.
            if (_timePassed >= CycleLength)
            {
                _timePassed = 0;
                OnRestore.Invoke();
            }

            _progressBar.FillPercentAmount(_timePassed / CycleLength);
        }
    }

}
