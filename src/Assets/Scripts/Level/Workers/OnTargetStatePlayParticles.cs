/*
 * Plays the required ParticleSystem each time the parent InteractableObject enters the state named
 * TargetStateName. The subscription is made in Start, so states entered before then do not trigger
 * it.
 */
using UnityEngine;

namespace Interactable
{
  [RequireComponent(typeof(ParticleSystem))]
  public class OnTargetStatePlayParticles : MonoBehaviour
  {
    public string TargetStateName;
    
    private InteractableObject _interactableObject;
    private ParticleSystem _particleSystem;
    
    private void Start()
    {
      _interactableObject = GetComponentInParent<InteractableObject>();
      _particleSystem = GetComponent<ParticleSystem>();
      
      _interactableObject.StatesApi.OnNewCurrentState.AddListener(OnNewState);
    }
    
    private void OnNewState(StateInfo stateInfo)
    {
      if (stateInfo.State.StateName == TargetStateName)
      {
        _particleSystem.Play();
      }
    }
  }
}
