using System;
using System.Linq;
using System.Web.UI;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// This PostBack event is called whenever a HyperMenu object is clicked. It provides a reference to the clicked object
    /// </summary>
    public partial class MenuClickedEventArgs : EventArgs
    {
        /// <summary>
        /// The HyperMenuItem that was clicked
        /// </summary>
        public HyperMenuItem ClickedItem { get; private set; }

        /// <summary>
        /// Creates a new <see cref="MenuClickedEventArgs">object</see>
        /// </summary>
        /// <param name="clickedItem">The HyperMenuItem object that was clicked</param>
        public MenuClickedEventArgs(HyperMenuItem clickedItem)
        {
            ClickedItem = clickedItem;
        }
    }

    /// <summary>
    /// Represents a menu with a fancy jQuery Popout.
    /// </summary>
    [PersistChildren(false)]
    [ToolboxBitmap(typeof(System.Web.UI.WebControls.Image))]
    [ToolboxData("<{0}:HyperMenu runat=server></{0}:HyperMenu>")]
    [ParseChildren(true)]
    public class HyperMenu : Control, IPostBackEventHandler, INamingContainer
    {
        #region Properties
        /// <summary>
        /// Created in the constructor and never reassigned, so Items is non-null for the life of
        /// the control.
        /// </summary>
        private HyperMenuItemCollection items = null;
        /// <summary>
        /// A collection of HyperMenuItems that belongs to this HyperMenu object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         PersistenceMode(PersistenceMode.InnerProperty)]
        public HyperMenuItemCollection Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Z Index, used when there are multiple submenus. Starts at 800
        /// </summary>
        public int zIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Options to configure the Hyper Menu
        /// </summary>
        public HyperMenuOptions Options { get; set; }

        public string CssClass { get; set; }
        #endregion Properties

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            HyperController.RegisterCSSFile(this.Page, "HyperMenu");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HyperMenu"/> class.
        /// </summary>
        public HyperMenu()
        {
            items = new HyperMenuItemCollection(this);
            Options = new HyperMenuOptions();

            CssClass = "hmMenuBar";
            // Starting z-index. Render writes it on the list and on the scroller, and items.Render
            // receives it.
            zIndex = 800;
        }

        /// <summary>
        /// Returns the HyperMenu options as serialized JSON.
        /// </summary>
        private string OptionsString
        {
            get
            {
                // The function map is rebuilt from the items on every read, so the JSON reflects
                // items added after construction.
                items.BuildFunctionMap(Options.FunctionMap);

                System.Web.Script.Serialization.JavaScriptSerializer jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                return jsonSerializer.Serialize(Options);
            }
        }

        /// <summary>
        /// Renders the HyperMenu.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // Calling GetPostBackEventReference registers the page's postback script. The returned
            // string itself is not used.
            this.Page.ClientScript.GetPostBackEventReference(this, "");

            // The ClientID is used as the script key, so each menu instance registers one startup
            // script, keyed by its own id.
            ClientScriptProxy.Current.RegisterStartupScript(this, this.GetType(), this.ClientID, string.Format("$(function() {{ $('#{0}').hyperMenu({1}); }});\r\n", ClientID, OptionsString), true);

            writer.WriteLine("\r\n<!-- HyperMenu -->");
            // Placeholders: {0} id, {1} css class, {2} context classes, {3} shadow spacer, {4}
            // UniqueID used as the name, {5} z-index, {6} scroller opening markup. The scroller
            // markup only appears for context menus, and its closing tags are written after the
            // list.
            writer.WriteLine("<div class='{1}{3}'>{6}<ul class='hmMenu {1} {2} hmList' id='{0}' name='{4}' style='z-index:{5}'>", ClientID, CssClass, (Options.IsContextMenu ? "hmSub hmContext" : ""), (Options.DropShadows && Options.IsContextMenu ? " " : ""), this.UniqueID, zIndex, (Options.IsContextMenu ? "<div class='hmScroller' style='z-index:" + zIndex + "'><div class='hmScrollUp'><span></span></div>" : ""));
            writer.Indent++;
            items.Render(writer, zIndex);
            writer.Indent--;
            writer.WriteLine("</ul>");
            if (Options.IsContextMenu)
                writer.WriteLine("<div class='hmScrollDown'><span></span></div></div>");
            writer.WriteLine("</div>");

            if (Options.ClearFloat)
                writer.WriteLine("<div class='hmClear'><!-- --></div>");
        }

        /// <summary>
        /// Returns the first match to the menuName property for a menu tree.  Returns null if not found.
        /// </summary>
        /// <param name="menuName"></param>
        /// <returns></returns>
        public HyperMenuItem FindMenuItemFromName(string menuName)
        {
            // Ensures the child controls exist before searching, because a postback can arrive
            // before they are created.
            CreateChildControls();
            return Items.FindMenuItemByName(menuName);
        }

        /// <summary>
        /// Occurs when a HyperMenu object is clicked
        /// </summary>
        public event MenuClickedEventHandler Clicked;

        /// <summary>
        /// Raises the <see cref="E:Clicked">Clicked</see> event.
        /// </summary>
        /// <param name="e">The <see cref="EvbeDex.HyperControls.MenuClickedEventArgs">MenuClickedEventArgs</see> instance containing the event data.</param>
        protected virtual void OnClicked(MenuClickedEventArgs e)
        {
            if (Clicked != null)
                Clicked(this, e);
        }

        /// <summary>
        /// Handles the postback by raising the <see cref="E:Clicked">Clicked</see> event for the named menu item.
        /// </summary>
        /// <param name="eventArgument">A string representation of an event argument to pass to the event handler.</param>
        public void RaisePostBackEvent(string eventArgument)
        {
            // The event argument is the clicked item's menu name. If no item matches, handlers
            // receive a null ClickedItem.
            HyperMenuItem clickedItem = FindMenuItemFromName(eventArgument);
            OnClicked(new MenuClickedEventArgs(clickedItem));
        }

        /// <summary>
        /// Checks the menu item.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="groupName">optional name of the grouping to apply this check</param>
        public void CheckItem(object value, string groupName = null)
        {
            // Only the top-level Items collection is searched. A null or empty groupName applies
            // to every item.
            if (Items == null)
                return;

            foreach (HyperMenuItem menu in Items.Cast<HyperMenuItem>().Where(p =>
            {
                if (!groupName.IsNullOrEmpty())
                    return (p.Checkgroup ?? "").EqualsInvariant(groupName);
                return true;
            }))
            {
                // Sets every matching item: the item whose Value matches (case-insensitively) is
                // checked and the rest are unchecked. value must not be null.
                menu.Checked = menu.Value.EqualsInvariant(value.ToString());
            }
        }

        /// <summary>
        /// Gets the list of checked menu items
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public IEnumerable<HyperMenuItem> CheckedItems(string groupName = null)
        {
            // Lazy iterator, so the checks run when the result is enumerated, not when the method
            // is called.
            if (Items == null)
                yield break;

            foreach (HyperMenuItem menu in Items.Cast<HyperMenuItem>().Where(p =>
            {
                if (p.Checked)
                {
                    if (!groupName.IsNullOrEmpty())
                        return (p.Checkgroup ?? "").EqualsInvariant(groupName);

                    return true;
                }
                return false;
            }))
            {
                yield return menu;
            }
        }

        /// <summary>
        /// Returns null when nothing is checked or the first checked value is not an integer. For
        /// example, "12" gives 12 and "abc" gives null.
        /// </summary>
        public int? CheckedValueInt(string groupName = null)
        {
            string s = CheckedValue(groupName);

            if (s == null)
                return null;

            int val;
            if (!int.TryParse(s, out val))
                return null;

            return val;
        }

        public string CheckedValue(string groupName = null)
        {
            // Only the first checked item counts, even if several are checked in the group.
            HyperMenuItem item = CheckedItems(groupName).FirstOrDefault();
            if (item != null)
                return item.Value;
            return null;
        }
    }
}
