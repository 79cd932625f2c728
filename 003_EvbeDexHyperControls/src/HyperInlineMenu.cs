using System;
using System.Collections.Generic;
using System.Web.UI;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Inline menu that renders as a clickable link and opens the same menu markup as a context
    /// menu placed under that link.
    /// </summary>
    public class HyperInlineMenu : HyperMenu
    {
        public string ResourceID { get; set; }
        public string Text { get; set; }
        public bool UseOffsetPosition { get; set; }
        /// <summary>
        /// Whether the client-side menu placement ignores the scroll position.
        /// </summary>
        public bool IgnoreScrollPos { get; set; }

        public HyperInlineMenu()
        {
            // The client opens this menu through showHyperContextMenu, so the options must mark it
            // as a context menu.
            Options.IsContextMenu = true;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // A resource ID, when set, wins over Text; Text is only used when ResourceID has no
            // value.
            var text = ResourceID.HasValue() ? ResourceManager.GetGlobalResourceString(ResourceID) : Text;
            // The empty span is appended after the link text inside the anchor; the wrapper id
            // ends in _Inline so the startup script can find it apart from the menu's own
            // ClientID.
            writer.WriteLine("<div class='{0}' id='{1}_Inline'><a href='#'>{2}{3}</a></div>", CssClass, ClientID, text, "<span></span>");
            // The menu opens at the link's left edge and just below it, at top plus height.
            // "offset" measures from the document and "position" from the offset parent. The
            // handler stops propagation and returns false so the click neither follows '#' nor
            // reaches other handlers. The key is per ClientID, so each instance registers its own
            // script.
            ScriptManager.RegisterStartupScript(this, this.GetType(), ClientID + "_Inline", string.Format("$('#{0}_Inline').click(function (evt) {{ var Pos = $(this).{1}(); var Height = $(this).height(); $('#{0}').showHyperContextMenu({{clientX: Pos.left, clientY: Pos.top + Height}}, this, {2}); evt.stopImmediatePropagation(); return false; }});", ClientID, UseOffsetPosition ? "offset" : "position", IgnoreScrollPos.ToString().ToLowerInvariant()), true);
            base.Render(writer);
        }

        /// <summary>
        /// Gets all the checked items.
        /// </summary>
        /// <returns>list</returns>
        public List<string> GetAllCheckedItems()
        {
            var retVal = new List<string>();
            // The walk is depth first, so a checked parent comes before its checked children, and
            // values appear in tree order.
            GetAllCheckedItemsRecursive(retVal, this.Items);

            return retVal;
        }

        /// <summary>
        /// checks the recursive
        /// </summary>
        /// <param name="retVal">ret val</param>
        /// <param name="menuCollection">menu collection</param>
        private void GetAllCheckedItemsRecursive(List<string> retVal, HyperMenuItemCollection menuCollection)
        {
            foreach (HyperMenuItem menuItem in menuCollection)
            {
                if (menuItem.Checked)
                {
                    retVal.Add(menuItem.Value);
                }

                // Null and empty child collections are both skipped.
                if (menuItem.Items != null && menuItem.Items.Count > 0)
                {
                    GetAllCheckedItemsRecursive(retVal, menuItem.Items);
                }
            }
        }
        /// <summary>
        /// Unchecks all checkbox values that start with the specified prefix. Used for unchecking all "gravity" objects on a website (example), when setting a new one.
        /// </summary>
        /// <param name="value">value</param>
        public void UnCheckItemByValuePrefix(string value)
        {
            // The match is by prefix, so "abc" also unchecks "abcd". The tree is walked to every
            // depth, and matching items are never checked here.
            UnCheckItemByValuePrefixRecursive(value, this.Items);
        }

        /// <summary>
        /// uncheck item by value prefix recursive
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="menuCollection">menu collection</param>
        private void UnCheckItemByValuePrefixRecursive(string value, HyperMenuItemCollection menuCollection)
        {
            // Check the parent menu collection first for the uncheckable value
            foreach (HyperMenuItem menuItem in menuCollection)
            {
                // A null Value on any item would throw here, since the call is made on the item's
                // own Value.
                if (menuItem.Value.StartsWithInvariant(value))
                {
                    menuItem.Checked = false;
                }
            }

            // Now check deeper for the unchecking of items
            foreach (HyperMenuItem menuItem in menuCollection)
            {
                if (menuItem.Items != null && menuItem.Items.Count > 0)
                {
                    UnCheckItemByValuePrefixRecursive(value, menuItem.Items);
                }
            }
        }
        /// <summary>
        /// Finds the specified value in all items of the collection and checks it (will also uncheck any items in the same "checkgroup")
        /// </summary>
        /// <param name="value">value</param>
        /// <returns></returns>
        public bool CheckItemByValue(string value)
        {
            return CheckItemByValueRecursive(value, this.Items);
        }

        /// <summary>
        /// checks the recursive
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="menuCollection">menu collection</param>
        /// <returns>bool</returns>
        private bool CheckItemByValueRecursive(string value, HyperMenuItemCollection menuCollection)
        {
            // If more than one sibling has the value, the last one found wins.
            HyperMenuItem foundMenuItem = null;
            foreach (HyperMenuItem menuItem in menuCollection)
            {
                if (menuItem.Value == value)
                {
                    foundMenuItem = menuItem;
                }
            }

            // Only the first level that holds the value is changed. Deeper levels are searched
            // only when the current level has no match.
            if (foundMenuItem != null)
            {
                //uncheck other items before checking this one
                if (foundMenuItem.Checkgroup.HasValue())
                {
                    //uncheck items in this checkgroup--mutually exclusive
                    foreach (HyperMenuItem menuItemInGroup in menuCollection)
                    {
                        // Group exclusivity applies only among siblings in the same collection;
                        // items with the same group elsewhere in the tree keep their state.
                        if (menuItemInGroup.Checkgroup == foundMenuItem.Checkgroup && menuItemInGroup != foundMenuItem)
                        {
                            menuItemInGroup.Checked = false;
                        }
                    }
                }
                foundMenuItem.Checked = true;
                return true;
            }
            else
            {
                foreach (HyperMenuItem menuItem in menuCollection)
                {
                    if (menuItem.Items != null && menuItem.Items.Count > 0)
                    {
                        // The search stops at the first branch that checks an item, so later
                        // branches with the same value stay as they are.
                        if (CheckItemByValueRecursive(value, menuItem.Items))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
