/*
 * Serializable level settings; ShootingGameController reads LevelTimer as the round length in
 * seconds.
 */
using CardGame;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    [Serializable]
    public class ShootingSettings
    {
        public string DialogString;
        public int LevelTimer;
        public List<Sprite> PersSprites;
        public Sprite Bg;
    }
}
