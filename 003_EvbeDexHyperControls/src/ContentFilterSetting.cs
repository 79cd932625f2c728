/*
 * Builds a settings row whose one cell spans both columns and holds a drop-down list, a label line
 * and a multi-line text box, followed by a read-only label. The constructor sizes the text box,
 * CreateControls assembles the cell, and OnPreRender picks the cell's CSS class.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
    public class ContentFilterSetting : TextSetting
    {
        /// <summary>
        /// Added as the first child of the container in CreateControls; this class puts no items in
        /// it.
        /// </summary>
        public DropDownList DropDownList = new DropDownList();

        [Bindable(true), Category("Appearance"), DefaultValue(12)]
        public int Rows
        {
            get { return TextBox.Rows; }
            set { TextBox.Rows = value; }
        }

        public ContentFilterSetting()
        {
            this.TextBox.Style["width"] = "375px";
            this.TextBox.Rows = 4;
            this.TextBox.TextMode = TextBoxMode.MultiLine;
            this.ShowLabelColumn = false;
        }

        protected override void CreateControls()
        {
            this.colSetting.ID = this.ID + "_Setting";

            HtmlGenericControl container = new HtmlGenericControl();
            container.Attributes["class"] = "ContentFilterContainer";
            this.colSetting.Controls.Add(container);

            // Two columns, since the constructor sets ShowLabelColumn to false.
            this.colSetting.ColumnSpan = 2;

            DropDownList.CssClass = "ContentDropDown";
            container.Controls.Add(DropDownList);
            // Opens a span that stays open across the optional right-label literals. The literal
            // after them closes it, so these pieces must stay in this order.
            container.Controls.Add(new LiteralControl("<span class='Label'>" + GlobalString(this.LabelResourceID)));
            if(this.RightLabelResourceID.HasValue())
                container.Controls.Add(new LiteralControl(" " + GlobalString(this.RightLabelResourceID)));
            if (this.RightLabelResourceID2.HasValue())
                container.Controls.Add(new LiteralControl(" " + GlobalString(this.RightLabelResourceID2)));
            container.Controls.Add(new LiteralControl("<br /></span>"));

            // IDs come from this control's ID: for example, ID "Filter" gives "Filter_Setting",
            // "Filter_SettingText" and "Filter_ReadOnlyLabel".
            this.TextBox.ID = this.ID + "_SettingText";
            this.TextBox.CssClass = "text";
            container.Controls.Add(this.TextBox);

            LabelForReadOnlyMode.ID = this.ID + "_ReadOnlyLabel";
            container.Controls.Add(LabelForReadOnlyMode);

            this.Controls.Add(colSetting);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Runs after base.OnPreRender, so it replaces any class set during the base
            // pre-render.
            colSetting.CssClass = this.ShortLabelColumn ? "Setting" : "Indent Setting";
        }
    }
}
