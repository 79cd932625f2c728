/*
 * Wraps a CheckBoxList as a setting row. The list and a label are both added to colSetting, and at
 * render time only one of them is shown, depending on ReadOnly. Items and the Repeat properties
 * pass straight through to the inner list, so whatever a page sets through them is stored on that
 * list. In read-only mode the label shows the selected item texts joined by commas. Client
 * validation is pointed at the list's client ID.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    [ToolboxData("<{0}:CheckBoxListSetting runat=\"server\" />")]
    public class CheckBoxListSetting : BaseSetting
    {
        /// <summary>
        /// Created with the control, so Items and the Repeat properties can be set from markup
        /// before CreateControls adds the list to the page.
        /// </summary>
        public CheckBoxList CheckBoxList = new CheckBoxList();
        public Label LabelForReadOnlyMode = new Label();

        [DefaultValue("")]
        [Bindable(true)]
        [Category("Appearance")]
        public ListItemCollection Items
        {
            get { return this.CheckBoxList.Items; }
        }
        [Bindable(true)]
        [DefaultValue(1)]
        [Category("Appearance")]
        public int RepeatColumns 
        {
            get { return this.CheckBoxList.RepeatColumns; }
            set { this.CheckBoxList.RepeatColumns = value; }
        }
        [DefaultValue(RepeatLayout.Flow)]
        [Bindable(true)]
        [Category("Appearance")]
        public RepeatLayout RepeatLayout 
        {
            get { return this.CheckBoxList.RepeatLayout; }
            set { this.CheckBoxList.RepeatLayout = value; }
        }
        [Bindable(true)]
        [DefaultValue(RepeatDirection.Vertical)]
        [Category("Appearance")]
        public RepeatDirection RepeatDirection 
        {
            get { return this.CheckBoxList.RepeatDirection; }
            set { this.CheckBoxList.RepeatDirection = value; }
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            // Child IDs are built from the setting's own ID, so two settings on one page need
            // distinct IDs to keep their children apart.
            CheckBoxList.ID = ID + "_SettingCheckBox";
            colSetting.Controls.Add(CheckBoxList);
            LabelForReadOnlyMode.ID = ID + "_ReadOnlyLabel";
            colSetting.Controls.Add(LabelForReadOnlyMode);
        }

        public override void Focus()
        {
            base.Focus();
            CheckBoxList.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            return true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The CheckboxList class is set only for Flow layout; a Table layout keeps whatever
            // CssClass the list already had.
            if (this.CheckBoxList.RepeatLayout == RepeatLayout.Flow)
                this.CheckBoxList.CssClass = "CheckboxList";
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter output)
        {
            CheckBoxList.Visible = !ReadOnly;
            LabelForReadOnlyMode.Visible = ReadOnly;
            if (ReadOnly)
                LabelForReadOnlyMode.Text = string.Join(", ", CheckBoxList.Items.Cast<ListItem>().Where(item => item.Selected).Select(item => item.Text));
            base.Render(output);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            settings.vcID = CheckBoxList.ClientID;
        }
    }
}
