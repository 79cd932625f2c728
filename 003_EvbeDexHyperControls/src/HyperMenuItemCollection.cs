/*
 * Holds the HyperMenuItem children of one parent control and keeps that parent's Controls list in
 * step with the collection. Every add, insert, replace and remove also attaches or detaches the
 * item there, and an item without an ID gets a numbered "hm" ID. Lookups and the client function
 * map walk each item's own Items collection recursively, so they cover the whole menu tree.
 * Rendering passes only the visible items, and marks the first and last of them with CSS classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// MenuItem Collection
    /// </summary>
    public sealed class HyperMenuItemCollection : System.Collections.CollectionBase
    {

        #region Constructors

        /// <summary>
        /// Menu Item Collection
        /// </summary>
        /// <param name="Parent">Parent Control</param>
        public HyperMenuItemCollection(Control Parent)
        {
            // Parent receives every added item in its Controls, so adding throws if it is null.
            this.Parent = Parent;
        }

        #endregion

        #region Methods
        public string GetCheckedItemText(string defValue)
        {
            // Returns the text of the first checked item at this level only, without searching
            // nested Items; defValue is returned when no item is checked.
            foreach (HyperMenuItem item in this.List)
            {
                if (item.Checked)
                    return item.Text;
            }

            return defValue;
        }

        public string GetCheckedItemValue(string defValue)
        {
            foreach (HyperMenuItem item in this.List)
            {
                if (item.Checked)
                    return item.Value;
            }

            return defValue;
        }

        /// <summary>
        /// Recursively maps the client IDs of the items to their client side commands
        /// </summary>
        /// <param name="funcMap"></param>
        internal void BuildFunctionMap(Dictionary<string, string> funcMap)
        {
            foreach (HyperMenuItem ctrl in this.List)
            {
                // Only items with a client command get an entry keyed by ClientID, but children
                // are visited either way, so a parent without a command still contributes its
                // descendants.
                if (ctrl.ClientSideCommand.HasValue()) funcMap[ctrl.ClientID] = ctrl.ClientSideCommand;
                if (ctrl.Items.Count > 0) ctrl.Items.BuildFunctionMap(funcMap);
            }
        }

        public HyperMenuItem FindMenuItemByName(string name)
        {
            foreach (HyperMenuItem ctrl in this.List)
            {
                // The search is depth-first: an item is matched by ClientID before its children
                // are searched, and the first match in list order wins.
                if (ctrl.ClientID == name) return ctrl;
                if (ctrl.Items.Count > 0)
                {
                    HyperMenuItem foundItem = ctrl.Items.FindMenuItemByName(name);
                    if (foundItem != null) return foundItem;
                }
            }
            return null;
        }

        public void Render(HtmlTextWriter writer, int zIndex)
        {
            var realChildren = new List<HyperMenuItem>();
            foreach (HyperMenuItem ctrl in this.List)
            {
                // Hidden items are filtered out first, so hmFirst and hmLast go to the first and
                // last visible items. For example, with A hidden and then B and C, B gets "
                // hmFirst" and C gets " hmLast"; a single visible item gets both classes.
                if (ctrl.Visible) realChildren.Add(ctrl);
            }
            foreach (HyperMenuItem ctrl in realChildren)
            {
                string cssClass = "";
                int index = realChildren.IndexOf(ctrl);
                if (index == 0) cssClass += " hmFirst";
                if (index == realChildren.Count - 1) cssClass += " hmLast";
                ctrl.Render(writer, cssClass, zIndex);
            }
        }

        #endregion

        #region Default Property

        /// <summary>
        /// Item
        /// </summary>
        public HyperMenuItem this[int index]
        {
            get { return (HyperMenuItem)List[index]; }
            set
            {
                // The replaced item leaves the parent's controls and the new one joins them.
                Parent.Controls.Remove((HyperMenuItem)List[index]);
                AddToParentControls(value);
                List[index] = value;
            }
        }

        #endregion

        #region Add, Insert, Remove & co

        private void AddToParentControls(HyperMenuItem item)
        {
            // The counter belongs to this collection and only grows, so items without IDs get hm0,
            // hm1 and so on in the order they are added, and removing items does not reuse
            // numbers.
            if (item.ID.IsNullOrEmpty()) item.ID = "hm" + controlCounter++;
            Parent.Controls.Add(item);
        }

        public void Add(HyperMenuItem Menu)
        {
            AddToParentControls(Menu);
            List.Add(Menu);
        }

        public void AddRange(IEnumerable<HyperMenuItem> Menu)
        {
            foreach (HyperMenuItem ctrl in Menu)
            {
                AddToParentControls(ctrl);
                List.Add(ctrl);
            }
        }

        /// <summary>
        /// Insert adds an item to the collection at the specified index.
        /// </summary>
        public void Insert(int index, HyperMenuItem item)
        {
            AddToParentControls(item);
            List.Insert(index, item);
        }

        /// <summary>
        /// The remove subroutine uses the value that was passed
        /// to locate the item to remove from the collection.
        /// </summary>
        public void Remove(HyperMenuItem Menu)
        {
            // Mirrors Add by detaching the item from the parent's Controls as well as from the
            // list.
            Parent.Controls.Remove(Menu);
            List.Remove(Menu);
        }

        public bool Contains(HyperMenuItem Menu)
        {
            return List.Contains(Menu);
        }

        /// <summary>
        /// IndexOf returns the location of the specified item 
        /// in the collection.
        /// </summary>
        public int IndexOf(HyperMenuItem item)
        {
            return List.IndexOf(item);
        }

        public void CopyTo(HyperMenuItem[] array, int index)
        {
            List.CopyTo(array, index);
        }
        #region Private Fields
        private Control Parent = null;
        private int controlCounter = 0;
        #endregion
        #endregion
    }
}
