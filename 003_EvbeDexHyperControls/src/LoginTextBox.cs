/*
 * A multi-line text setting spanning two columns. When highlighted as not set, it tints its box
 * according to text direction and flags its page view as having unsaved changes.
 */
namespace EvbeDex.HyperControls
{
	#region Login TextBox

	public class LoginTextBox : TextSetting
	{
		public LoginTextBox()
			: base()
		{
			GrowBox = true;
			ID = "txeTemp";
			TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
			ColumnSpan = 2;
		}

		public override void HighlightNotSetControl()
		{
			if (Direction ==System.Web.UI.WebControls.ContentDirection.RightToLeft)
				TextBox.BackColor = System.Drawing.Color.FromArgb(246,219,255);
			else
				TextBox.BackColor = System.Drawing.Color.FromArgb(246,251,207);
			((HyperPageView)Parent.Parent).IsCurrentDirty = true;
		}
	}

	#endregion
}
