using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [Serializable]
    public class RaceTutorialEntry
    {                    
        public int start_step;                  //enable tutorial on equals step
        public bool enabled;                    //set when on that step

        public float level_pause_time=-1;        //level pause time for showing tutorial
        public float show_after_pause_time=1;    //delay after level pause time

        public GameObject image;                 //image object

        public void enableImage(bool b)     //disable and enable image
        {
            if (image) image.SetActive(b);
        }
    }

    /// <summary>
    /// Shows entries one at a time in list order. An entry starts once the step counter reaches its
    /// start_step.
    /// </summary>
    public class RaceTutorial : MonoBehaviour
    {
        public List<RaceTutorialEntry> tutorials;

        public bool IsPaused { get; private set; }                      //is level pause?

        int current_tutorial = 0;                                       //tutorial index
        int current_step = 0;                                           //tournament step related to level controller

        public void incStep()                                           //called from level controller 
        {
            current_step++;
        }
            
        private void Update()                                           //called on each frame
        {
            if (current_tutorial >= tutorials.Count) return;            //if tutorials showed

            if(tutorials[current_tutorial].enabled)                     //enabled tutorial show condition 
            {
                // The countdowns change the entry's own fields, so a list that already ran will
                // not show again. While counting, IsPaused stays true.
                if (tutorials[current_tutorial].level_pause_time>0)         //if level pause greater than 0, pause level and then show tutorial
                {
                    tutorials[current_tutorial].level_pause_time-=Time.deltaTime;       //just pause level
                    return;
                }
                else if(tutorials[current_tutorial].show_after_pause_time > 0)     //continue level after pause time
                {
                    IsPaused = false;
                    tutorials[current_tutorial].show_after_pause_time -= Time.deltaTime; 
                }
                else
                {
                    // With both delays at 0 or less, the level is paused for a single frame only.
                    IsPaused = false;                                               //continue level and hide tutorial
                    tutorials[current_tutorial].enableImage(false);
                    current_tutorial++;
                }
            }
            else                                                                    //check enable condition of tutorial
            {
                // Uses <= so a skipped step still triggers the entry. Several overdue entries then
                // run back to back.
                if(tutorials[current_tutorial].start_step <= current_step)          //show tutorial and pause level
                {
                    tutorials[current_tutorial].enabled = true;
                    tutorials[current_tutorial].enableImage( true);
                    IsPaused = true;
                }
            }
        }
    }
}
