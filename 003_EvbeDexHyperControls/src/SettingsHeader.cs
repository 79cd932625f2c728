using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace EvbeDex.HyperControls
{
	#region Settings Header

	/// <summary>
	/// Season with description derived from Label
	/// </summary>
	public class SettingsHeader : BaseSetting
	{
		/// <summary>
		/// Enum that dictates the styles that the setting will support
		/// </summary>
		public enum Modes
		{
			/// <summary>
			/// Forecolor Blue, Bold and Underlined
			/// </summary>
			BoldBlueUnderlined,
			/// <summary>
			/// Forecolor Blue, Bold --  No Underline
			/// </summary>
			BoldAndBlue,   
			//No Fore Color,No underline, No Bold
			RegularText,
			//No Fore Color,No underline, Bold
			BoldText,
			RegularTextNoIndent
		}

		/// <summary>
		/// Gets or sets the Mode for the header
		/// </summary>
		[Bindable(true), Category("Behavior"), DefaultValue(Modes.BoldBlueUnderlined)]
		public Modes Mode { get; set; }

		/// <summary>
		/// Override to get text 
		/// </summary>
		public string Text
		{
			// Reads and writes the label directly. CreateControls replaces the text from
			// LabelResourceID or LabelText.
			get { return colLabel.Text; }
			set { colLabel.Text = value; }
		}

		/// <summary>
		/// Deriving the label ID from this ID keeps labels unique per header.
		/// </summary>
		protected override void CreateControls()
		{
			//Set the ID explicitly
			colLabel.ID = this.ID + "_Label";

			//Based upon the mode set the css classes
			switch (Mode)
			{
				// BoldText maps only to "Indent", and RegularTextNoIndent drops "Indent" from
				// RegularText's classes.
				case Modes.BoldAndBlue:
					colLabel.CssClass = "Header"; break;
				case Modes.BoldBlueUnderlined:
					colLabel.CssClass = "Header LinedHeader"; break;
				case Modes.RegularText:
					colLabel.CssClass = "Setting Indent"; break;
				case Modes.RegularTextNoIndent:
					colLabel.CssClass = "Setting"; break;
				case Modes.BoldText:
					colLabel.CssClass = "Indent"; break;
			}

			//set the column span for this settings
			colLabel.ColumnSpan = 2;
			
			//Set the text of the literal
			if (LabelResourceID.HasValue())
			{
				// A resource id takes precedence over LabelText.
				colLabel.Text = GlobalString(LabelResourceID);
			}
			else
			{
				colLabel.Text = LabelText;
			}
			//add the label to the controls
			this.Controls.Add(colLabel);
		}

		public override void Focus()
		{
		}

		public override bool Validate(string validationGroup, out string reason)
		{
			// Overrides the Base Setting Validation.  This control does not need to be validated
			reason = string.Empty;
			// Headers never block validation.
			return true;
		}

		/// <summary>
		/// Do nothing.
		/// </summary>
		/// <param name="settings"></param>
		protected override void RegisterClientModules(ValidationSettings settings)
		{
		}
	}
	#endregion
}
