/*
 * Adds a checkbox to the drop-down setting and places it in the setting column after the base
 * controls are built. The checkbox label comes from the global resource named by
 * CheckBoxResourceID, and validation defers to the base checks.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class DropDownCheckBoxSetting : DropDownSetting
    {
        [DefaultValue(""), Category("Behavior"), Bindable(true)]
        public string CheckBoxResourceID { get; set; }
        public CheckBox CheckBox { get; set; }

        public DropDownCheckBoxSetting()
        {
            CheckBox = new CheckBox();
        }

        [Bindable(true)]
        [DefaultValue(""), Category("Appearance")]
        public bool Checked
        {
            // Checked reads and writes the CheckBox created in the constructor, so it works even
            // before CreateControls runs.
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            CheckBox.Text = GlobalString(CheckBoxResourceID);
            this.colSetting.Controls.Add(CheckBox);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            // Hidden, read-only or out-of-group settings pass without running the base checks.
            if (!this.Visible || this.ReadOnly || !this.IsInValidationGroup(validationGroup)) return true;

            if (!base.Validate(validationGroup, out reason)) return false;
            return true;
        }
    }
}
