/*
 * Wraps a radio button as a setting row. Its public properties pass straight through to one
 * RadioButton created in the constructor. When the controls are built, that button is given an ID
 * and optional localized text and added to the setting column. It registers no client validation,
 * and server validation always succeeds.
 */
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace EvbeDex.HyperControls
{
    public class RadioSetting : BaseSetting
    {
        public RadioButton RadioButton { get; private set; } 
        public RadioSetting()
        {
            this.RadioButton = new RadioButton();
        }

        [Bindable(true)]
        [DefaultValue("")]
        [Category("Behavior")]
        public string RadioButtonResourceID { get; set; }

        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public bool Checked { get { return this.RadioButton.Checked; } set { this.RadioButton.Checked = value; } }

        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public bool AutoPostBack { get { return this.RadioButton.AutoPostBack; } set { this.RadioButton.AutoPostBack = value; } }

        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public string GroupName { get { return this.RadioButton.GroupName; } set { this.RadioButton.GroupName = value; } }

        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public string Text { get { return this.RadioButton.Text; } set { this.RadioButton.Text = value; } }

        
        protected override void CreateControls()
        {
            base.CreateControls();
            // The ID derives from the setting's ID; for example, "Notify" gives
            // "Notify_SettingRadio".
            this.RadioButton.ID = this.ID + "_SettingRadio";
            
            // When a resource ID is set, the looked-up text replaces any Text assigned earlier.
            if (this.RadioButtonResourceID.HasValue())
                this.RadioButton.Text = GlobalString(RadioButtonResourceID);

            colSetting.Controls.Add(this.RadioButton);

        }
        public override void Focus()
        {
            this.RadioButton.Focus();
        }
        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            // Both paths return true with an empty reason, whatever the visibility, read-only
            // state or validation group.
            if ( this.Visible && !this.ReadOnly && base.IsInValidationGroup(validationGroup) )
                return true;
            return true;
        }
        protected override void RegisterClientModules(ValidationSettings settings)
        {
        }
    }
}
