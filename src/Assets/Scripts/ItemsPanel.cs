/*
 * Base for UI panels of image items that share one tip object shown on hover. A subclass registers
 * named child groups with AddGroup and then calls PanelAwake, which fills each list from the Image
 * components under the matching child, captures the "Tip" child and its texts, hides the tip, and
 * keeps the first group as Items. Pointer handlers turn an Image into its index in Items and pass
 * that index to the overridable PanelOn* hooks. PanelOnEnable runs first from Start and then on
 * each later enable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public abstract class ItemsPanel : MonoBehaviour
    {
        /// <summary>
        /// Holds registrations only between AddGroup and PanelAwake, which clears it, so a group
        /// added after PanelAwake is never filled.
        /// </summary>
        List<KeyValuePair<string, List<Image>>> GroupsAndNames = new List<KeyValuePair<string, List<Image>>>();
        protected List<Image> Items;
        protected List<Text> TipTexts = new List<Text>();
        protected GameObject Tip;
        public float itemSize;
        protected bool isFirstEnable = true;
        private int lastIndex;

        protected void AddGroup(string name, List<Image> group)
        {
            GroupsAndNames.Add(new KeyValuePair<string, List<Image>>(name, group));
        }

        protected void PanelAwake()
        {
            foreach (var groupsAndName in GroupsAndNames)
            {
                var group = transform.Find(groupsAndName.Key);
                // A group whose child is missing is skipped, and its list keeps whatever it held
                // before.
                if (group != null) groupsAndName.Value.AddRange(group.GetComponentsInChildren<Image>());
            }
            // A child named "Tip" is required here, because its gameObject and texts are read
            // without a check.
            var tip = transform.Find("Tip");
            Tip = tip.gameObject;
            TipTexts.AddRange(tip.GetComponentsInChildren<Text>());
            OnMouseExit();
            // Only the first registered group becomes Items and is searched by index; later groups
            // are filled but never searched.
            if (GroupsAndNames.Count > 0)
                Items = GroupsAndNames[0].Value;
            GroupsAndNames.Clear();
        }

        void OnEnable()
        {
            // The first enable comes before Start, so Start makes the first PanelOnEnable call
            // instead.
            if (isFirstEnable) return;
            PanelOnEnable();
        }

        void Start()
        {
            isFirstEnable = false;
            PanelOnEnable(); // Первый запуск вне OnEnable, так как Start выполняется уже после OnEnable
        }

        public void OnMouseExitImage()
        {
            OnMouseExit();
            PanelOnMouseExit();
        }

        public void OnMouseDownImage(Image current)
        {
            var index = getIndexByImage(current);
            if (index < 0) return;
            PanelOnMouseDown(index);
        }

        public void OnMouseOverImage(Image current)
        {
            var index = getIndexByImage(current);
            if (index < 0) return;
            // Moving straight from one item to another runs the exit handling for the old item
            // first. lastIndex starts at 0, so a first hover on index 0 skips that step.
            if(lastIndex != index) OnMouseExit();
            ShowTip(current.transform.position);
            PanelOnMouseOver(index);
            lastIndex = index;
        }

        private int getIndexByImage(Image image)
        {
            // Compares by reference and returns -1 when the image is not in Items, which both
            // callers ignore.
            for (var i = 0; i < Items.Count; i++)
            {
                if (Items[i] == image) return i;
            }
            return -1;
        }

        internal virtual void ShowTip(Vector3 position)
        {
            if (Tip == null) return;
            Tip.transform.position = position;
            Tip.SetActive(true);
        }

        internal virtual void OnMouseExit()
        {
            Tip.SetActive(false);
            PanelOnMouseExit();
        }

        internal virtual void PanelOnEnable()
        {
        }

        internal virtual void PanelOnMouseOver(int index)
        {
        }

        internal virtual void PanelOnMouseDown(int index)
        {
        }

        internal virtual void PanelOnMouseExit()
        {
        }
    }
}
