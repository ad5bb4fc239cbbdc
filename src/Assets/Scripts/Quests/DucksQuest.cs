/*
 * Advances ducks whose current state matches a given colour. Activate checks the colour against
 * the three known state names and moves each duck currently in that colour's state to its next
 * state. DucksQuestDict is a serializable map from interactable objects to duck colours.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace game
{
    [System.Serializable]
    public class DucksQuestDict : UnitySerializedDictionary<Interactable.InteractableObject, DucksQuest.DucksColors> {}

    public class DucksQuest : MonoBehaviour
    {
        public List<Interactable.InteractableObject> Ducks;
        /// <summary>
        /// Maps state names to colours. The Activate argument must be a key here or it is rejected,
        /// and ducks whose state name is not a key are skipped.
        /// </summary>
        private readonly ReadOnlyDictionary<string, DucksColors> StateNameToDuckColorDict = new ReadOnlyDictionary<string, DucksColors>(new Dictionary<string, DucksColors>()
        {
            {"red", DucksColors.Red},
            {"green", DucksColors.Green},
            {"blue", DucksColors.Blue}
        });

        private bool _questCompleted;

        [System.Serializable]
        public enum DucksColors
        {
            Red,
            Green,
            Blue
        }

        public void Activate(string color)
        {

            if (!StateNameToDuckColorDict.ContainsKey(color))
            {
                Debug.LogError("DucksQuests:Activate - missing color");
                return;
            }

            foreach(Interactable.InteractableObject duck in Ducks)
            {

                if (duck.CurrentStateData == null) continue;
                
                string stateName = duck.CurrentStateData.StateName;
                // Comparing the mapped colours means a duck in "green" moves only when Activate is
                // called with "green".
                if (StateNameToDuckColorDict.ContainsKey(stateName) &&
                    StateNameToDuckColorDict[stateName] == StateNameToDuckColorDict[color])
                {
                    duck.StatesApi.NextState();
                }
            }
        }
    }
}
