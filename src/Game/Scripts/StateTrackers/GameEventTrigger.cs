/*
 * Base for one-shot triggers: subclasses hook game events in Init and call Trigger, which raises
 * OnTriggerActivated at most once. Init runs from Start only when SelfInit is set; otherwise other
 * code must call it. Subclasses may store a GameObject with AddDynamicObject before triggering so
 * listeners can read it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public abstract class GameEventTrigger : MonoBehaviour
    {
        [HideInInspector]
        public UnityEvent OnTriggerActivated = new UnityEvent();

        protected bool IsTriggered { get; set; }

        public bool HideTrigger = false;
        public bool SelfInit = false;

        private GameObject _dynamicObject;
        private Color GetCheckboxColor()
        {
            return HideTrigger ? Color.white : Color.green;
        }
        public string TriggerTypeTitle
        {
            get { return HideTrigger ? "HIDE TRIGGER" : "SHOW TRIGGER"; }
        }

        private void Start()
        {
            if (SelfInit) Init();
        }

        /// <summary>
        /// The IsTriggered guard makes repeated calls harmless, so subclasses can call this freely.
        /// </summary>
        protected void Trigger()
        {
            if (!IsTriggered)
            {
                IsTriggered = true;
                OnTriggerActivated.Invoke();
            }
        }

        public virtual bool CheckIfTriggered() { return IsTriggered; }

        /// <summary>
        /// If trigger needs some initialization before triggering, override this
        /// </summary>
        public virtual void Init() { }

        public GameObject GetDynamicObject()
        {
            return _dynamicObject;
        }

        protected void AddDynamicObject(GameObject obj)
        {
            // Only one object is kept, so a later call overwrites the earlier one.
            _dynamicObject = obj;
        }
    }
}
