/*
 * Drops flames at random. Each activation picks up to ActivatePerCycle inactive flames from the
 * list, enables and resets each one, and animates it falling from 20 units above to its resting
 * place.
 */
using Interactable;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace game
{
    public class FireRainSpell : MonoBehaviour
    {
        public List<InteractableObject> Flames;
        public int ActivatePerCycle = 5;
        public float FlameFallAnimationTime = 0.5f;
        public void Activate()
        {
            List<InteractableObject> candidates = new List<InteractableObject>(Flames);
            int actNum = ActivatePerCycle;
            // Samples without repeats, and flames that are already active are skipped without
            // using up the count. Example: 8 flames with 3 active and ActivatePerCycle 5 activates
            // all 5 inactive ones. The loop ends when the count is used up or the candidates run
            // out.
            while(candidates.Count > 0 && actNum > 0)
            {
                int idx = UnityEngine.Random.Range(0, candidates.Count);
                var flame = candidates[idx];
                candidates.RemoveAt(idx);
                if (!flame.gameObject.activeSelf)
                {
                    actNum--;
                    StartCoroutine(ActivateFlame(flame));
                }
            }
        }
        
        private IEnumerator ActivateFlame(InteractableObject flame)
        {
            flame.gameObject.SetActive(true);
            flame.ResetMe();
            var initialPos = flame.transform.position;
            flame.transform.position += new Vector3(0, 20, 0);
            // A constant speed that covers the 20-unit drop in FlameFallAnimationTime; 0.5 seconds
            // gives 40 units per second.
            var speed = Vector3.Distance(initialPos, flame.transform.position) / FlameFallAnimationTime;
            float timePassed = 0f;
            while (timePassed < FlameFallAnimationTime)
            {
                timePassed += Time.deltaTime;
                flame.transform.position = Vector3.MoveTowards(flame.transform.position, initialPos, speed*Time.deltaTime);
                yield return null;
            }
            // Snaps to the exact spot in case the last step stopped short of it.
            flame.transform.position = initialPos;
        }
    }
}
