/*
 * Lays out a setting row of table cells, optionally led by a label cell. During init each existing
 * cell gets a Setting class before the label is built, so the label cell never gets it. Any input
 * counts as valid, no client validation is registered, and focusing does nothing.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class ExtensibleSetting : BaseSetting
    {
        #region Overrides
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The foreach casts every child to TableCell, so any other child type here throws.
            foreach (TableCell c in this.Controls)
            {
                c.CssClass += " Setting";
            }

            CreateControls();

            _initialized = true;
        }

        protected override void CreateControls()
        {
            if (!ShowLabelColumn)
                return;

            // An ID of Age gives the label cell the ID Age_Label.
            colLabel.ID = this.ID + "_Label";
            colLabel.CssClass = DontApplyFixed ? "Indent" : "Indent Fixed";
            // Zero means no explicit pixel width is set.
            if (FixedLabelWidth != 0)
                colLabel.Width = Unit.Pixel(FixedLabelWidth);

            // A resource ID wins over LabelText; with neither, the label keeps any Text set
            // earlier.
            if (LabelResourceID.HasValue())
                colLabel.Text = GlobalString(LabelResourceID);
            else if (LabelText.HasValue())
                colLabel.Text = LabelText;

            // Index 0 puts the label ahead of the cells already present.
            Controls.AddAt(0, colLabel);
        }
        #endregion Overrides

        #region Properties
        public string Text
        {
            get { return colLabel.Text; }
            set { colLabel.Text = value; }
        }

        [DefaultValue(false), Bindable(true), Category("Appearance")]
        public bool DontApplyFixed { get; set; }

        [Category("Appearance"), DefaultValue(0), Bindable(true)]
        public int FixedLabelWidth { get; set; }
        #endregion Properties

        public override void Focus() { }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!ShowLabelColumn)
                colLabel.Visible = ShowLabelColumn;

            base.Render(writer);
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;

            return true;
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
        }
    }
}
