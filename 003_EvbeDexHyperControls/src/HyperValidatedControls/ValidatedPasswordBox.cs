using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls.HyperValidatedControls
{
	/// <summary>
	/// A HyperControls ValidatedPasswordBox
	/// </summary>
    public class ValidatedPasswordBox : ValidatedTextBox
	{
		/// <summary>
		/// Constructor for ValidatedPasswordBox
		/// </summary>
		public ValidatedPasswordBox()
		{
            // A password-mode text box does not render its Text, so OnPreRender writes the value
            // by script instead.
            base.TextBox.TextMode = TextBoxMode.Password;
		}

        /// <summary>
        /// Gets or sets the ID of a control that this control must match value to validate.
        /// </summary>
		[
        DefaultValue(""),
		Bindable(true),
		Category("Appearance")
		]
		public string RequiresMatchField
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether this password control should allow the browser to autocomplete 
        /// the value when other forms use the same ID.  Default is false.
        /// </summary>
        [
        DefaultValue(""),
        Category("Appearance"),
        Bindable(true)
        ]
		public bool AutoComplete
		{
			get; set;
		}

        /// <summary>
        /// Raises the prerender event
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Only a value the page set for its first render is written back; what the user typed
            // is never echoed into the page after a postback.
            if (!Page.IsPostBack)
            {
                // The text is sanitized for a script string before being placed inside single
                // quotes.
                string script = String.Format("$('#{0}').val('{1}');\r\n", TextBox.ClientID, Common.XSS.XSSHelper.SanitizeForScript(TextBox.Text));
                // The key includes the text box ClientID so each password box registers its own
                // script.
                ScriptManager.RegisterStartupScript(this, GetType(), "setPword" + base.TextBox.ClientID, script, true);
            }
            if (!AutoComplete) 
            {
                // AutoComplete defaults to false, so autocomplete is turned off unless it is
                // enabled.
                TextBox.Attributes["autocomplete"] = "off";
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// This method provides modifications to the client module settings object.  This
        /// gives an inheritor the opportunity to add and remove dependency properties that
        /// will be serialized for client side execution.
        /// </summary>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            // Passwords are always required on the client, so the optional module the base may add
            // is dropped.
            if (settings.VMs.Contains("vmOptional"))
            {
                settings.VMs.Remove("vmOptional");
            }
            if (RequiresMatchField.HasValue())
            {
                // Only siblings under the same parent are searched. If none is found, or it is not
                // a ValidatedTextBox, no match rule is added.
                var vtb = Parent.FindControl(RequiresMatchField) as ValidatedTextBox;
                if (vtb != null)
                {
                    settings.VMs.Add("vmMustMatch");
					// The label text goes into the message and the client ID identifies the field
					// to compare against.
					settings.VPs["vmMustMatch"] = vtb.LabelText;
					settings.VPs["vmMustMatchField"] = vtb.TextBox.ClientID;
                }
            }
        }

        /// <summary>
        /// Causes a validation if the provided validation group matches the control's group.
        /// </summary>
        /// <param name="validationGroup">If validation group, validates the group.</param>
        /// <returns>True if the validation was successful.</returns>
        public override bool Validate(string validationGroup)
        {
			if (!this.Visible || this.ReadOnly) return true;

			if (!IsInValidationGroup(validationGroup))
			{
                return true;
			}

            // Base checks run first; the match check happens only when they pass.
            if (!base.Validate(validationGroup))
            {
                return false;
            }
            if (RequiresMatchField.HasValue())
            {
                var vtb = Parent.FindControl(RequiresMatchField) as ValidatedTextBox;
                if (vtb != null)
                {
                    // Exact, case-sensitive comparison. A missing match field skips this check.
                    if (vtb.Text != Text)
                    {
                        return false;
                    }
                }
            }
            return true;
		}
    }
}
