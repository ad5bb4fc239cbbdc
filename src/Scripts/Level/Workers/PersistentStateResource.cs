/*
 * Uses a profile flag so a state's income resource is earned only once across sessions. If the
 * flag is already set, the resource is removed from the target state's income unless SetFlagOnly
 * is on. Otherwise the flag is set when that state's interaction ends. If the state is not found,
 * an error is logged and nothing else happens.
 */
using UnityEngine;

namespace Interactable
{
  [RequireComponent(typeof(InteractableObject))]
  public class PersistentStateResource : MonoBehaviour
  {
    public Sprite PersistentResourceSprite;
    public string TargetStateName;
    public string PersistenceFlagName;
    public bool SetFlagOnly;
    
    private game.IPlayerProfile _profile;
    private InteractableObject _interactableObject;

    private void Awake()
    {
      _profile = game.GameController.Instance.Profile;
      _interactableObject = GetComponent<InteractableObject>();
    }
    
    private void Start()
    {
      var state = _interactableObject.StatesApi.GetStateByName(TargetStateName);
      if (state == null)
      {
        Debug.LogError($"State {TargetStateName} not found in object {name}");
        return;
      }
      
      if (_profile.HasFlag(PersistenceFlagName))
      {
        if (!SetFlagOnly)
        {
          state.Income.Resources.Remove(PersistentResourceSprite);
        }
      }
      else
      {
        state.Interaction.EndInteraction.AddListener(() => { _profile.SetFlag(PersistenceFlagName); });
      }
    }
  }
}
