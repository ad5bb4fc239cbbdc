/*
 * Repeats the current state RepeatCount times by appending copies of it and counts each new
 * current state. Once all states are finished, it disables interaction and fires AfterLastRepeat.
 */
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
  public class RepeatWorkerController : WorkerController
  {
    public int RepeatCount;
    public UnityEvent AfterLastRepeat = new UnityEvent();

    private int _currentRepeatCount;

    private void Start()
    {
      var current = Self.StatesApi.CurrentStateData;
      // RepeatCount - 1 copies plus the original give RepeatCount states; a value of 0 or 1 adds
      // none.
      for (var i = 0; i < RepeatCount - 1; i++)
      {
        var copyData = current.GetCopy();
        Self.StatesApi.AddState(copyData);
      }

      Self.StatesApi.OnNewCurrentState.AddListener(stateInfo => { _currentRepeatCount++; });
      Self.StatesApi.OnAllStatesFinished.AddListener(() =>
      {
        Self.MouseEvents.IsInteractionDisabled = true;
        AfterLastRepeat.Invoke();
      });
    }

    protected override void AddBubbleInfo(BubbleInfo bubbleInfo)
    {
      // Shows the remaining repeats over the total, for example 3/3 before any new state has been
      // counted.
      bubbleInfo.AdditionalText = $"{RepeatCount - _currentRepeatCount}/{RepeatCount}";
    }
  }
}
