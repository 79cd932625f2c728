using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Keeps tabs both in this list and in the owning tab strip's control tree. Add, Insert and
    /// Remove change both, so the two stay in the same order.
    /// </summary>
    public sealed class HyperTabItemCollection : CollectionBase
    {
        HyperTabStrip tabStrip;

        /// <summary>
        /// Constructor for a collection of HyperTabItems
        /// </summary>
        /// <param name="tabstrip">The parent HyperTabStrip</param>
        public HyperTabItemCollection(HyperTabStrip tabstrip) { tabStrip = tabstrip; }

        /// <summary>
        /// Finds a tab by it's ClientID
        /// </summary>
        /// <param name="name">The ClientID of the tab</param>
        /// <returns>The HyperTabItem with the given ClientID</returns>
        public HyperTabItem FindTabByName(string name)
        {
            // Compares against ClientID, not ID, so the name passed in must be the rendered
            // client-side id.
            foreach (HyperTabItem tab in List)
            {
                if (tab.ClientID == name) return tab;
            }
            // Returns null when no tab matches.
            return null;
        }

        /// <summary>
        /// Builds a 1:1 mapping of the tabs ClientID with their associated tab pages ClientID
        /// </summary>
        /// <param name="viewMap">The map that contains all of the tabs and their associated page</param>
        internal void BuildPageViewMap(Dictionary<string, string> viewMap)
        {
            foreach (HyperTabItem tab in List)
            {
                // A tab with no PageViewID, or a strip with no MultiPage, gets no entry in the
                // map.
                if (tab.PageViewID.HasValue() && tabStrip.MultiPage != null)
                {
                    // Only direct children of the MultiPage are searched. If several share the ID,
                    // the last match wins because the key is overwritten.
                    foreach (Control htp in tabStrip.MultiPage.Controls)
                    {
                        if (htp.ID == tab.PageViewID)
                        {
                            viewMap[tab.ClientID] = htp.ClientID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a 1:1 mapping of the tabs ClientID with their associated javascript command to run
        /// </summary>
        /// <param name="funcMap">The map that contains all of the tabs and their associated function</param>
        internal void BuildFunctionMap(Dictionary<string, string> funcMap)
        {
            foreach (HyperTabItem tab in List)
            {
                // Tabs without a command are left out, so the client sees no key for them.
                if (tab.ClientSideCommand.HasValue())
                {
                    funcMap[tab.ClientID] = tab.ClientSideCommand;
                }
            }
        }

        /// <summary>
        /// Renders wrapping li tags around the tabs in the tabstrip for the purpose of css styling
        /// </summary>
        /// <param name="writer">The HTML writer stream</param>
        public void Render(HtmlTextWriter writer)
        {
            // Hidden tabs are dropped first so that the first and last markers go on the first and
            // last visible tabs, not on hidden ones.
            List<HyperTabItem> visibleTabs = new List<HyperTabItem>();
            foreach (HyperTabItem tab in List)
            {
                if (!tab.Visible) continue;
                visibleTabs.Add(tab);
            }

            foreach (HyperTabItem tab in visibleTabs)
            {

                string CssClass = "";
                // IndexOf on the visible list gives the position among visible tabs. With three
                // visible tabs, index 0 gets " htsFirst" and index 2 gets " htsLast".
                int Index = visibleTabs.IndexOf(tab);

                if (Index == 0)
                    CssClass += " htsFirst";

                // A single visible tab is both first and last, so it gets " htsFirst htsLast".
                if (Index == visibleTabs.Count - 1)
                    CssClass += " htsLast";

                tab.Render(writer, CssClass);
            }

        }

        /// <summary>
        /// Indexer for getting a tab within the tabstrip
        /// </summary>
        /// <param name="index">The index of the tab</param>
        /// <returns></returns>
        public HyperTabItem this[int index]
        {
            get { return (HyperTabItem)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// Adds a tab to the collection
        /// </summary>
        /// <param name="Tab">The tab to add</param>
        public void Add(HyperTabItem Tab)
        {
            //Perform actual add
            tabStrip.Controls.Add(Tab);
            List.Add(Tab);
        }

        /// <summary>
        /// Adds a tab to the collection at a given index
        /// </summary>
        /// <param name="index">The index to add the tab at</param>
        /// <param name="item">The tab being added</param>
        public void Insert(int index, HyperTabItem item)
        {
            // The same index is used for the strip's Controls and for the list. This only keeps
            // them aligned while the strip holds no other child controls ahead of the tabs.
            tabStrip.Controls.AddAt(index, item);
            List.Insert(index, item);
        }

        /// <summary>
        /// Removes a tab from the collection
        /// </summary>
        /// <param name="Tab">The tab to remove</param>
        public void Remove(HyperTabItem Tab)
        {
            tabStrip.Controls.Remove(Tab);
            List.Remove(Tab);
        }
        /// <summary>
        /// Determines if a tab is in the collection
        /// </summary>
        /// <param name="Tab">The tab to check for</param>
        /// <returns>Returns true if the tab is in the collection, false otherwise</returns>
        public bool Contains(HyperTabItem Tab)
        {
            return List.Contains(Tab);
        }
        /// <summary>
        /// Returns the index of a tab
        /// </summary>
        /// <param name="item">The tab to check</param>
        /// <returns>Returns the index of the tab</returns>
        public int IndexOf(HyperTabItem item)
        {
            return List.IndexOf(item);
        }

        /// <summary>
        /// Copies the tabs to another array
        /// </summary>
        /// <param name="array">The new array</param>
        /// <param name="index">The index to start at</param>
        public void CopyTo(HyperTabItem[] array, int index)
        {
            List.CopyTo(array, index);
        }

    }
}
