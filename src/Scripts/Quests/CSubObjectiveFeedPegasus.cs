/*
 * Mirrors the scene's Pegasus feeding progress each frame. The counter is kept at times-to-feed
 * minus times-fed, and the objective is notified only when that value changes. Completes as soon
 * as the pegasus reports being fed.
 */
using Common.Managers;
using UnityEngine;

namespace game
{
    public class CSubObjectiveFeedPegasus : CSubObjective
    {
        public override int InEditorCounter => FindObjectOfType<Pegasus>().TimesToFeed;

        private Pegasus _pegasus;

        public override void Init(CObjective cObjective)
        {
            base.Init(cObjective);
            _pegasus = FindObjectOfType<Pegasus>();
            
            if (_pegasus == null)
                Debug.LogError("CSubObjectiveFeedPegasus::Init - Failed to fond pegasus object in the scene.");

            Counter = _pegasus.TimesToFeed;
        }

        private void Update()
        {
            if (IsCompleted) return;
            if (_pegasus.IsFeeded)
            {
                Complete();
                return;
            }
            // For example, 5 feeds needed and 2 done give a counter of 3.
            if ((_pegasus.TimesToFeed - _pegasus.FeededTimes) != Counter)
            {
                Counter = _pegasus.TimesToFeed - _pegasus.FeededTimes;
                Objective.OnSubObjectiveCounterChange();
            }
        }
    }
}
