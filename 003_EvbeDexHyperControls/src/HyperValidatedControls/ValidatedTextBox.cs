/*
 * A text input that, with RequiresValue set, fails validation when its text is empty or only
 * whitespace, and that in read-only mode shows a label in place of the box. Text writes both child
 * controls so the value survives a switch of ReadOnly, and the getter reads whichever one is
 * showing. Render picks the visible child just before drawing, and the client modules registered
 * follow the same RequiresValue rule as server validation.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace EvbeDex.HyperControls.HyperValidatedControls
{
	/// <summary>
	/// A HyperControls ValidatedTextBox: a text input that can be required
	/// </summary>
	public class ValidatedTextBox : ValidatedControlBase
	{
		public TextBox TextBox = new TextBox();
		public Label LabelForReadOnlyMode = new Label();

		[DefaultValue(false), Category("Behavior"), Bindable(true)]
		public bool RequiresValue { get; set; }

		/// <summary>
		/// Gets or sets the text in the textbox/label depending on readonly mode
		/// </summary>
		[DefaultValue(""), Category("Appearance"), Bindable(true)]
		public string Text
		{
			get { return ReadOnly ? LabelForReadOnlyMode.Text : TextBox.Text; }
			set
			{
				TextBox.Text = value;
				LabelForReadOnlyMode.Text = value;
			}
		}

		protected override void CreateControls()
		{
			base.CreateControls();
			// Child IDs come from this control's ID, so an ID of "name" gives "name_txt" and
			// "name_readonly".
			TextBox.ID = this.ID + "_txt";
			this.Controls.Add(TextBox);

			LabelForReadOnlyMode.ID = this.ID + "_readonly";
			this.Controls.Add(LabelForReadOnlyMode);
		}

		public override void Focus()
		{
			ValidatedControlBase.DoFocus(TextBox);
		}

		public override bool Validate(string validationGroup)
		{
			// A hidden control, a read-only control or one outside the validation group always
			// passes.
			if (!this.Visible || this.ReadOnly || !this.IsInValidationGroup(validationGroup)) return true;

			// Null text counts as empty, and text of spaces only counts as blank.
			if (RequiresValue && (TextBox.Text ?? "").Trim().Length == 0)
				return false;
			return true;
		}

		protected override void Render(HtmlTextWriter output)
		{
			TextBox.Visible = !ReadOnly;
			LabelForReadOnlyMode.Visible = ReadOnly;
			base.Render(output);
		}

		protected override void RegisterClientModules(ValidationSettings settings)
		{
			if (!RequiresValue) settings.VMs.Add("vmOptional");
			settings.vcID = TextBox.ClientID;
			if (RequiresValue) settings.VMs.Add("vmNotBlank");
		}
	}
}
