using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// A setting control for numbers with checkboxes.
	/// </summary>
	public class NumberCheckBoxSetting : NumberSetting
	{
		/// <summary>
		/// Creates a new <see cref="NumberCheckBoxSetting"/>.
		/// </summary>
		public NumberCheckBoxSetting()
		{
			CheckBox = new CheckBox();
		}

		/// <summary>
		/// Gets or sets the <see cref="CheckBox"/> of this <see cref="NumberCheckBoxSetting"/>.
		/// </summary>
		public CheckBox CheckBox { get; set; }

		/// <summary>
		/// Gets or sets the checked state of this <see cref="NumberCheckBoxSetting"/>.
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("")]
		public bool Checked
		{
			get
			{
				return this.CheckBox.Checked;
			}
			set
			{
				this.CheckBox.Checked = value;
			}
		}

		/// <summary>
		/// Gets or sets the checkbox' resource ID used to get a global string for the checkbox text.
		/// </summary>
		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Bindable(true)]
		public string CheckBoxResourceID { get; set; }


		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.Bindable(true)]
		public bool RequireValueIfChecked { get; set; }
		
		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Bindable(true)]
		public bool RequireEitherValueOrChecked { get; set; }

		/// <summary>
		/// Builds out child controls.
		/// </summary>
		protected override void CreateControls()
		{
			base.CreateControls();

			// Control Setup
			this.CheckBox.Text = this.GlobalString(this.CheckBoxResourceID);
			this.colSetting.Controls.Add(this.CheckBox);
		}

		/// <summary>
		/// Registers client modules on this control.
		/// </summary>
		/// <param name="settings">The settings.</param>
		protected override void RegisterClientModules(ValidationSettings settings)
		{
			base.RegisterClientModules(settings);

			if(RequireValueIfChecked)
				settings.VMs.Add("vmRequiredIfChecked");

			// The checkbox's client ID is sent to the client whether or not either rule is on.
			settings.VPs["vmRequiredCheckbox"] = this.CheckBox.ClientID;
		}

		/// <summary>
		/// Performs the text's validation process.
		/// </summary>
		/// <param name="validationGroup">The validation group.</param>
		/// <returns>True for valid information, false for invalid.</returns>
		public override bool Validate(string validationGroup, out string reason)
		{
			reason = string.Empty;
			// Hidden, read-only, or out-of-group settings always pass, and then reason stays
			// empty.
			if (!this.Visible || this.ReadOnly || !IsInValidationGroup(validationGroup))
			{
				return true;
			}
			else
			{
				if(RequireEitherValueOrChecked)
				{
					// With RequireEitherValueOrChecked, a checked box with an empty text passes,
					// and any non-empty text is checked only by the base rules. If neither is set,
					// the checks below still run.
					if(this.CheckBox.Checked || this.TextBox.Text.HasValue())
					{
						if(!TextBox.Text.HasValue())
						{
							return true;
						}
						else
						{
							return base.Validate(validationGroup, out reason);
						}
					}
				}
				


				if(RequireValueIfChecked)
				{
					// With RequireValueIfChecked, an unchecked box always passes, whatever the
					// text holds.
					if(!this.CheckBox.Checked)
					{
						return true;
					}

					if(this.CheckBox.Checked && this.TextBox.Text.IsNullOrEmpty())
					{
						// The message is the format string with the setting's label put into it.
						reason = string.Format(GlobalString("@Validation_RequireValueIfChecked"), GlobalString(this.LabelResourceID));
						return false;
					}
				}
		
				// A checked box with text reaches here, so this branch does not pass for that
				// case.
				if(RequireValueIfChecked && !this.RequiresValue && this.TextBox.Text.IsNullOrEmpty())
				{
					return true;
				}

				if (!base.Validate(validationGroup, out reason))
				{
					return false;
				}

				return true;
			}
		}
	}
}
