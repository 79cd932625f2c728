/*
 * Turns a text setting into a password box. The page's initial value is set by script, because
 * password inputs render empty. Autocomplete is turned off unless AutoComplete is true. An
 * optional RequiredMatchField ties the box to another text setting that must hold the same text.
 * The match rule is checked on the client through vmMustMatch and again on the server in Validate.
 */
using System.ComponentModel;
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
    public class PasswordSetting : TextSetting
    {
        public PasswordSetting() : base()
        {
            TextBox.TextMode = TextBoxMode.Password;
        }

        [DefaultValue("")]
        [Bindable(true)]
        [Category("Appearance")]
        public string RequiredMatchField { get; set; }
        [DefaultValue("")]
        [Bindable(true)]
        [Category("Appearance")]
        public bool AutoComplete { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            // Password boxes render no value, so a value the page set for its first render is
            // written in client script; what the user typed is never echoed after a postback.
            if (!Page.IsPostBack)
            {
                string script = string.Format("$('#{0}').val('{1}');\r\n", TextBox.ClientID, XSSHelper.SanitizeForScript(TextBox.Text));
                // The key includes the box's client ID, so each password setting on a page gets
                // its own script.
                ScriptManager.RegisterStartupScript(this, GetType(), "setPword" + TextBox.ClientID, script, true);
            }
            if (this.AutoComplete == false)
            {
                // AutoComplete defaults to false, so a box left unconfigured gets
                // autocomplete="off".
                TextBox.Attributes["autocomplete"] = "off";
            }            
            base.OnPreRender(e);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            // Removes vmOptional if the base added it, so the module list sent to the client for
            // this box does not include it.
            if (settings.VMs.Contains("vmOptional"))
            {
                settings.VMs.Remove("vmOptional");
            }
            if (RequiredMatchField.HasValue())
            {
                // The partner is found through Parent.FindControl by ID. If it is missing or is
                // not a TextSetting, no match check is registered here or run in Validate.
                TextSetting setting = Parent.FindControl(RequiredMatchField) as TextSetting;
                if (setting != null)
                {
                    settings.VMs.Add("vmMustMatch");
                    settings.VPs["vmMustMatch"] = GlobalString(setting.LabelResourceID);
                    settings.VPs["vmMustMatchField"] = setting.TextBox.ClientID;
                }
            }
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
            {
                return true;
            }
            if (base.Validate(validationGroup, out reason) == false)
            {
                return false;
            }
            if (RequiredMatchField.HasValue())
            {
                TextSetting setting = Parent.FindControl(RequiredMatchField) as TextSetting;
                if (setting != null)
                {
                    // Plain string comparison, so "abc" and "ABC" do not match. The reason message
                    // names this setting's label first, then the partner's.
                    if (setting.Text != Text)
                    {
                        reason = string.Format(GlobalString("@Validation_MustMatch"), GlobalString(LabelResourceID), GlobalString(setting.LabelResourceID));
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
