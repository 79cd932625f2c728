/*
 * Exposes a single CheckBox as a setting. Checked, AutoPostBack and Text read and write the inner
 * box, and CreateControls names the box after the setting's ID and places it in colSetting. When
 * CheckBoxResourceID is given, its resolved string replaces any Text set before CreateControls
 * runs.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class CheckBoxSetting : BaseSetting
    {
        public CheckBox CheckBox { get; private set; }

        public CheckBoxSetting() : base()
        {
            // Created in the constructor so the pass-through properties work before the control
            // tree is built.
            this.CheckBox = new CheckBox();
        }

        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue("")]
        public string CheckBoxResourceID { get; set; }
        [Bindable(true)]
        [DefaultValue("")]
        [Category("Appearance")]
        public bool Checked
        {
            get
            {
                return CheckBox.Checked;
            }
            set
            {
                CheckBox.Checked = value;
            }
        }
        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public bool AutoPostBack
        {
            get
            {
                return CheckBox.AutoPostBack;
            }
            set
            {
                CheckBox.AutoPostBack = value;
            }
        }
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Appearance")]
        public string Text
        {
            get
            {
                return CheckBox.Text;
            }
            set
            {
                CheckBox.Text = value;
            }
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            CheckBox.ID = ID + "_SettingCheck";
            // With no resource ID, the Text property is left as it was set; with one, the
            // looked-up string overwrites it.
            if (CheckBoxResourceID.HasValue())
            {
                CheckBox.Text = GlobalString(CheckBoxResourceID);
            }
            colSetting.Controls.Add(CheckBox);
        }

        public override void Focus()
        {
            CheckBox.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
            {
                return true;
            }

            return true;
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
        }
    }
}
