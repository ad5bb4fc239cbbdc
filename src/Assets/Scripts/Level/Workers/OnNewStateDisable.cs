/*
 * Deactivates this GameObject when the parent InteractableObject enters the state whose name
 * equals StateName. Other states leave it as it is, and nothing here reactivates it.
 */
using UnityEngine;

namespace Interactable
{
  public class OnNewStateDisable : MonoBehaviour
  {
    public string StateName;

    private InteractableObject _interactableObject;

    private void Awake()
    {
      _interactableObject = GetComponentInParent<InteractableObject>();
      _interactableObject.StatesApi.OnNewCurrentState.AddListener(OnNewState);
    }

    private void OnNewState(StateInfo stateInfo)
    {
      if (stateInfo.State.StateName == StateName)
      {
        gameObject.SetActive(false);
      }
    }
  }
}
