/*
 * Adds a checkbox, labelled from a global resource, to a text setting. When RequireValueIfChecked
 * is on, a checked box with empty text is rejected, both on the server and through a client module
 * that is given the checkbox's client ID.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class TextCheckBoxSetting : TextSetting
    {
        [DefaultValue(""), Category("Behavior"), Bindable(true)]
        public string CheckBoxResourceID { get; set; }
        [DefaultValue(""), Category("Behavior"), Bindable(true)]
        public bool RequireValueIfChecked { get; set; }
        public CheckBox CheckBox { get; set; }

        public TextCheckBoxSetting()
        {
            CheckBox = new CheckBox();
        }

        [Bindable(true)]
        [DefaultValue(""), Category("Appearance")]
        public bool Checked
        {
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
            if (RequireValueIfChecked) settings.VMs.Add("vmRequiredIfChecked");
            // The checkbox ID is passed under vmRequiredCheckbox every time, even when the rule is
            // off.
            settings.VPs["vmRequiredCheckbox"] = CheckBox.ClientID;
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            if (!this.Visible || this.ReadOnly || !this.IsInValidationGroup(validationGroup)) return true;

            // The base text checks run first, so their reason takes precedence over this one.
            if (!base.Validate(validationGroup, out reason)) return false;

            if (RequireValueIfChecked && this.CheckBox.Checked && this.TextBox.Text.IsNullOrEmpty())
            {
                // The message format is filled with this setting's label text, and both strings
                // are looked up as global resources.
                reason = string.Format(GlobalString("@Validation_RequireValueIfChecked"), GlobalString(LabelResourceID));
                return false;
            }
            return true;
        }
    }
}
