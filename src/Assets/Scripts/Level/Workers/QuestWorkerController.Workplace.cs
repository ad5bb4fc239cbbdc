/*
 * Holds one worker slot of a QuestWorkerController: its icon, its check marker, the assigned
 * worker and the point where that worker stands.
 */
using game;
using UnityEngine;

namespace Interactable
{
  internal class Workplace
  {
    public enum State
    {
      FREE,
      WAITING,
      OCCUPIED
    }

    public WorkplaceIcon Icon;
    public GameObject CheckMarker;
    public IWorker Worker;
    public Transform OffsetPoint;
    private State _currentState;
    private bool _isHidden;

    /// <summary>
    /// Setting the state also updates the visuals. The check marker shows for WAITING and OCCUPIED,
    /// and the icon is lightened only for OCCUPIED and darkened otherwise.
    /// </summary>
    public State CurrentState
    {
      get => _currentState;
      set
      {
        _currentState = value;
        CheckMarker.SetActive(_currentState != State.FREE);
        if (_currentState == State.OCCUPIED)
        {
          Icon.Lighten();
        }
        else
        {
          Icon.Darken();
        }
      }
    }

    public void Hide()
    {
      Icon.gameObject.SetActive(false);
    }

    public void Show()
    {
      Icon.gameObject.SetActive(true);
    }
  }
}
