using UnityEngine;

namespace Interactable
{
  public class UpgradeCounter : MonoBehaviour
  {
    private InteractableObject _interactableObject;
    private int _displayLevel;

    /// <summary>
    /// Is -1 while DisplayLevel is still 0.
    /// </summary>
    public int UpgradeLevel => _displayLevel - 1;

    private int DisplayLevel
    {
      get => _displayLevel;
      // Child i is active when DisplayLevel - 1 >= i. Level 2 shows children 0 and 1; level 0
      // hides all.
      set
      {
        _displayLevel = value;
        foreach (Transform t in transform)
        {
          t.gameObject.SetActive(_displayLevel - 1 >= t.GetSiblingIndex());
        }
      }
    }

    private void Start()
    {
      _interactableObject = GetComponentInParent<InteractableObject>();
      _interactableObject.StatesApi.OnNewCurrentState.AddListener(OnStateChange);
      // Finishing every state adds one level beyond the last state's index.
      _interactableObject.StatesApi.OnAllStatesFinished.AddListener(() => { DisplayLevel++; });

      foreach (Transform t in transform)
      {
        t.gameObject.SetActive(false);
      }
    }

    private void OnStateChange(StateInfo stateInfo)
    {
      // На первом стейте index 0, а уровень 0. Поэтому можно брать напрямую. А если index = 1, то уровень будет 1, потому что на первом квесте был апгрейд
      DisplayLevel = stateInfo.StateIndex;
    }
  }
}
