using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Menu item holding its own child items. It draws nothing in the normal page pass and is
    /// written out by its owning collection through the three-argument Render.
    /// </summary>
    [ToolboxData("<{0}:HyperMenuItem runat=server></{0}:HyperMenuItem>")]
    [ToolboxBitmap(typeof(System.Web.UI.WebControls.Image))]
    [ParseChildren(true)]
    [PersistChildren(false)]
    public sealed class HyperMenuItem : Control, INamingContainer
    {
        /// <summary>
        /// Gets or sets the ShowInContextMenu
        /// </summary>
        public bool ShowInContextMenu { get; set; }

        /// <summary>
        /// Gets or sets the Text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the Checkable
        /// </summary>
        public bool Checkable { get; set; }

        /// <summary>
        /// Gets or sets the Checkgroup
        /// </summary>
        public string Checkgroup { get; set; }

        /// <summary>
        /// Gets or sets whether this object is Checked
        /// </summary>
        public bool Checked { get; set; }

        private HyperMenuItemCollection items;

        /// <summary>
        /// Gets or sets the ClientSideCommand
        /// </summary>
        public string ClientSideCommand { get; set; }

        /// <summary>
        /// Gets or sets the NavigateUrl
        /// </summary>
        public string NavigateUrl { get; set; }

        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Gets or sets the resource id
        /// </summary>
        public string ResourceID { get; set; }
        /// <summary>
        /// Gets or sets whether to render this item as a seperator
        /// </summary>
        public bool IsSeperator { get; set; }

        /// <summary>
        /// Gets or sets whether to show this item in drop down mode--render arrow instead of text. Only applicable if showing the list of menus at top level.
        /// </summary>
        public bool DropDownMode { get; set; }

        /// <summary>
        /// Gets or sets the client value for this, such as for hex codes, etc
        /// </summary>
        public string ClientValue { get; set; }

        //readonly property
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public HyperMenuItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public HyperMenuItem()
        {
            ShowInContextMenu = true;
            // This constructor sets ShowInContextMenu to true and the other one does not, so items
            // built with text and value default to hidden from context menus.
            items = new HyperMenuItemCollection(this);
        }

        public HyperMenuItem(string text, string val)
        {
            items = new HyperMenuItemCollection(this);

            Text = text;
            Value = val;
        }

        /// <summary>
        /// Raises the System.Web.UI.Control.Init event.
        /// </summary>
        /// <param name="e">e</param>
        protected override void OnInit(EventArgs e)
        {
            // Checked is taken from the posted checkbox named ClientID + "_CB". A missing field,
            // as on a first GET, resets Checked to false at Init. Any value set before Init, for
            // example in markup, is therefore overwritten.
            Checked = (Page.Request.Form[this.ClientID + "_CB"] ?? "").StartsWithInvariant("on");
            base.OnInit(e);
        }
        /// <summary>
        /// Renders the specified writer.
        /// </summary>
        /// <param name="writer">writer</param>
        protected override void Render(HtmlTextWriter writer)
        {
            //do nothing!
        }

        /// <summary>
        /// Renders the specified writer.
        /// </summary>
        /// <param name="writer">writer</param>
        public void Render(HtmlTextWriter writer, string classes, int zIndex)
        {
            if (IsSeperator)
            {
                // The empty comment keeps the span from being empty in the markup.
                writer.WriteLine("<li class='hmSeperator' style='z-index:" + zIndex + "'><span><!-- --></span></li>");
                return;
            }

            string text = ResourceID.HasValue() ? ResourceManager.GetGlobalResourceString(ResourceID) : Text;
            // clientvalue is a custom attribute, written only when ClientValue has a value. It is
            // sanitized for attribute context, while Checkgroup on the checkbox and NavigateUrl
            // are written as they are.
            string listItemTag = string.Format("<li class='hmItem{1}{2}{3}' {5} id='{0}' style='z-index: {4}'>", ClientID, classes, Checkable ? " hmCheckable" : "", Checkable && Checked ? " hmChecked" : "", zIndex, ClientValue.HasValue() ? "clientvalue='" + XSSHelper.SanitizeForAttribute(ClientValue) + "'" : "");
            // An item with children gets an arrow span, or a drop arrow in DropDownMode. The
            // hmChecked class is added only when the item is both checkable and checked.
            string anchor = string.Format("<a class='hmA{4}' href='{1}'>{2}{0}{3}</a>", XSSHelper.SanitizeForHtml(text), NavigateUrl.HasValue() ? NavigateUrl : "#", Checkable ? string.Format("<div class='hmCheckbox'><input name='{0}_CB' group='{2}' type='checkbox'{1}></div>", ClientID, Checked ? "checked='checked'" : "", Checkgroup) : "", items.Count > 0 ? DropDownMode ? "&nbsp;<span class='hmDropArrow' ></span>" : "<span class='hmArrow' style='border: 0px;'></span>" : "", items.Count > 0 ? " hmHasChildren" : "");

            // A parent writes its submenu container before the anchor, so the nested list sits
            // inside the li ahead of the link.
            if (items.Count > 0)
            {
                writer.WriteLine(listItemTag);
                // Children are written with the same zIndex as the parent.
                RenderContainer(writer, zIndex);
                writer.WriteLine(anchor);
                writer.WriteLine("</li>");
            }
            else
            {
                writer.WriteLine("{0}{1}</li>", listItemTag, anchor);
            }
        }

        private void RenderContainer(HtmlTextWriter writer, int zIndex)
        {
            writer.WriteLine("<div class='hmScroller'><div class='hmScrollUp'><span>&nbsp;</span></div><ul class='hmList hmSub'>");
            writer.Indent++;
            items.Render(writer, zIndex);
            writer.Indent--;
            writer.WriteLine("</ul><div class='hmScrollDown'><span>&nbsp;</span></div></div>");
        }

        /// <summary>
        /// Creates a clone of the object and returns it.
        /// </summary>
        /// <returns>value</returns>
        public HyperMenuItem Clone()
        {
            return Clone(false);
        }

        /// <summary>
        /// Creates a clone of the object and returns it.
        /// </summary>
        /// <param name="shallow">Whether to only clone the parent, without cloning children</param>
        /// <returns>value</returns>
        public HyperMenuItem Clone(bool shallow)
        {
            // The clone keeps the checked state, DropDownMode and ClientValue.
            HyperMenuItem cloneItem = new HyperMenuItem()
            {
                Text = this.Text,
                ResourceID = this.ResourceID,
                ClientSideCommand = this.ClientSideCommand,
                Value = this.Value,
                IsSeperator = this.IsSeperator,
                NavigateUrl = this.NavigateUrl,
                Checkable = this.Checkable,
                Checked = this.Checked,
                Checkgroup = this.Checkgroup,
                ShowInContextMenu = this.ShowInContextMenu,
                DropDownMode = this.DropDownMode,
                ClientValue = this.ClientValue
            };

            if (!shallow)
            {
                foreach (HyperMenuItem subItem in this.Items)
                {
                    // The shallow flag passed down is always false at this point, so the full
                    // subtree is copied.
                    cloneItem.Items.Add(subItem.Clone(shallow));
                }
            }
            return cloneItem;
        }

        /// <summary>
        /// Checks a specific menu item amongst the collection of Items, but does not cause other grouped items to be unchecked.
        /// </summary>
        /// <param name="value">workaround because for some reason DataBinder.Eval returns an object and does not allow conversion without parsing to a string first</param>
        /// <param name="groupName">optional group to look within</param>
        public void CheckItem(object value, string groupName = null)
        {
            if (Items == null)
            {
                return;
            }

            // Only direct children are considered, not deeper levels. With no group, every direct
            // child is reset, so this leaves exactly the items equal to value checked and clears
            // the rest.
            var itemsOfInterest = Items.Cast<HyperMenuItem>().Where(p =>
            {
                if (!groupName.IsNullOrEmpty())
                {
                    return (p.Checkgroup ?? "").EqualsInvariant(groupName);
                }
                return true;
            });

            foreach (var item in itemsOfInterest)
            {
                // value must not be null, because ToString is called on it for each item.
                item.Checked = item.Value.EqualsInvariant(value.ToString());
            }
        }

        public IEnumerable<HyperMenuItem> CheckedItems(string groupName = null)
        {
            if (Items == null)
            {
                yield break;
            }

            // A null Checkgroup is treated as an empty string. An empty groupName means any group.
            var checkedItems = Items.Cast<HyperMenuItem>().Where(p =>
            {
                if (p.Checked)
                {
                    if (!groupName.IsNullOrEmpty())
                    {
                        return (p.Checkgroup ?? "").EqualsInvariant(groupName);
                    }
                    return true;
                }
                return false;
            });

            foreach (var item in checkedItems)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Returns null both when no item is checked and when the first checked value is not an
        /// integer, for example "abc".
        /// </summary>
        public int? CheckedValueInt(string groupName = null)
        {
            var value = this.CheckedValue(groupName);
            if (value == null)
            {
                return null;
            }
            int intValue;
            if (!int.TryParse(value, out intValue))
            {
                return null;
            }
            return intValue;
        }

        public string CheckedValue(string groupName = null)
        {
            var checkedItem = this.CheckedItems(groupName).FirstOrDefault();
            if (checkedItem != null)
            {
                return checkedItem.Value;
            }
            return null;
        }
    }
}
