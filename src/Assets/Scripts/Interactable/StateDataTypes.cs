using UnityEngine;
using System;
using UnityEngine.Events;
using game;

namespace Interactable
{
    /// <summary>
    /// Serializable so Unity can store these structs in serialized fields and show them in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public struct Interaction
    {
        public UnityEvent StartInteraction;
        public UnityEvent EndInteraction;
    }
    /// <summary>
    /// Price and income share ResourceList but stay distinct types.
    /// </summary>
    [System.Serializable]
    public struct StatePrice
    {
        public ResourceList Resources;
    }
    [System.Serializable]
    public struct StateIncome
    {
        public ResourceList Resources;
        public bool AddImmediately;  // add resources as they created immediately when this happens or wait until task was done
    }

    public interface IWorkerController
    {
        void StartWorking();
    }
}
