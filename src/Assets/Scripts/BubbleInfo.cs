/*
 * Plain data describing one hover bubble: a title key, a screen position, the resources it needs
 * and yields, extra sprites and hero types to show as icons, an optional object to follow, extra
 * and postfix text, and a switch that turns off red shortage colouring.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class BubbleInfo
    {
        public string Title;
        public Vector2 Position;
        public ResourceList NeedRes = new ResourceList();
        public ResourceList IncomeRes = new ResourceList();
        public List<Sprite> RequiredRes = new List<Sprite>();
        public List<E_PEOPLE_TYPE> Heroes = new List<E_PEOPLE_TYPE>();
        public Sprite BigSprite;
        public GameObject FollowGameObject;
        public string AdditionalText;
        public string PostfixText;
        public bool RedTextDisabled;

        public BubbleInfo()
        {
        }

        /// <summary>
        /// Optional arguments left null keep the empty lists made by the field initializers, so
        /// readers can enumerate NeedRes, IncomeRes and Heroes without null checks. A list that is
        /// passed in is stored by reference, not copied.
        /// </summary>
        public BubbleInfo(string title, Vector2 position, ResourceList needRes = null, ResourceList incomeRes = null, List<E_PEOPLE_TYPE> heroes = null, Sprite bigSprite = null)
        {
            Title = title;
            Position = position;
            BigSprite = bigSprite;
            if (heroes != null)
            {
                Heroes = heroes;
            }
            if (needRes != null)
            {
                NeedRes = needRes;
            }
            if (incomeRes != null)
            {
                IncomeRes = incomeRes;
            }
        }
    }
}
