using System.Web.UI;
using System.Web.UI.WebControls;
using System;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Represents a ColorPicker HyperSetting
    /// </summary>
    public class ColorPickerSetting : BaseSetting
    {
        /// <summary>
        /// Gets the Textbox
        /// </summary>
        public TextBox TextBox { get; private set; }

        /// <summary>
        /// Constructor for ColorPickerSetting
        /// </summary>
        public ColorPickerSetting()
        {
            TextBox = new TextBox();
        }

		/// <summary>
		/// This method is used for parents to override that contains control creation
		/// functionality.
		/// </summary>
		protected override void CreateControls()
		{
            // Runs first so the base layout is built before the picker markup is appended to
            // colSetting.
            base.CreateControls();

            // Derived from this control's ID, so an ID of "Color" gives "Color_SettingText" and
            // several pickers on one page keep distinct text box IDs.
            TextBox.ID = this.ID + "_SettingText";
            TextBox.CssClass = "text";
            TextBox.Columns = 8;

            colSetting.Controls.Add(new LiteralControl("<div class='ColorPickerText'>"));
            colSetting.Controls.Add(TextBox);
            // Closes the ColorPickerText div opened above, so the two literals must stay paired
            // around the TextBox.
            colSetting.Controls.Add(new LiteralControl("<div class='ColorPickerPreview'></div></div><div class='ColorPickerGrey'></div><div class='ColorPicker'></div>"));
		}

        /// <summary>
        /// Overrides focus to set focus on the control specified.  This is used in modal windows
        /// were focus needs to be set on specific controls.
        /// </summary>
        public override void Focus()
        {
            TextBox.Focus();
        }

		/// <summary>
		/// Override for Validation to check that the text box has a value
		/// </summary>
		/// <param name="validationGroup">The validation group to validate</param>
		/// <param name="reason">Reason for failure</param>
		/// <returns>Success or failure of validation</returns>
		public override bool Validate(string validationGroup, out string reason)
		{
			reason = string.Empty;
			// Hidden or read-only settings always pass.
			if (!this.Visible || this.ReadOnly) return true;

			if (!IsInValidationGroup(validationGroup))
			{
				return true;
			}

			// Empty text fails with reason left empty; the hex format is checked only on the
			// client, through vmIsHexColor.
			if (TextBox.Text.IsNullOrEmpty())
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Raises the prerender event
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnPreRender(EventArgs e)
        {
            // The key includes the ID so each picker registers its own script. The doubled braces
            // give a literal empty options object.
            ClientScriptProxy.Current.RegisterStartupScript(this, this.GetType(), this.ID + "_startup", 
                String.Format("$('#{0}').colorPicker({{}});", this.ClientID), true);
            base.OnPreRender(e);
        }

		/// <summary>
		/// Causes rendering of the control and writing the output to the HTML stream
		/// </summary>
		/// <param name="output">The output writer</param>
		protected override void Render(HtmlTextWriter output)
		{
            base.Render(output);
		}

        /// <summary>
        /// Registers the client modules
        /// </summary>
        /// <param name="settings">Initialized validations settings object</param>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            // Client validation targets the inner text box, not the wrapper.
            settings.vcID = TextBox.ClientID;
            settings.VMs.Add("vmIsHexColor");
            settings.VPs["vmRequired"] = true;
        }
    }
}
