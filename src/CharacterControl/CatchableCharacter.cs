/*
 * Character that idles in EmptyState until every state of its InteractableObject has finished,
 * then walks to the unit controller's door point and turns invisible on arrival.
 */
using Extensions;
using Interactable;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class CatchableCharacter : CharacterController
    {
        public bool InvertStartRotation;

        private InteractableObject _interactableObject;

        void Start()
        {
            _interactableObject = GetComponent<InteractableObject>();
            _interactableObject.StatesApi.OnAllStatesFinished.AddListener(OnAllStatesFinished);
            // Picks one of two mirrored base orientations that SetDirection combines into every
            // facing.
            StartRotation = InvertStartRotation ? Quaternion.Euler(0, -90, 35.7f) : Quaternion.Euler(0, 90, -35.7f);
            StateMachine.SetState(new EmptyState());
        }

        void OnAllStatesFinished()
        {
            var escapePoint = CLevelController.Instance.GetUnitController().DoorPoint;
            StateMachine.SetState(new MoveToPointState(this, escapePoint, 0f, true));
        }
    }
}
