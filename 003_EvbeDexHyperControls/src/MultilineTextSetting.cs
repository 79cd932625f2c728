using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// MultilineTextSetting is a TextSetting that allows the user to enter multiple rows of data.
	/// </summary>
	public class MultiLineTextSetting : TextSetting
	{
		/// <summary>
		/// Numbers of rows of visibility that this textbox presents to the user.
		/// </summary>
		[System.ComponentModel.DefaultValue(12), System.ComponentModel.Bindable(true), System.ComponentModel.Category("Appearance")]
		public int Rows
		{
			get { return TextBox.Rows; }
			set { TextBox.Rows = value; }
		}

        [System.ComponentModel.DefaultValue(false), System.ComponentModel.Bindable(true), System.ComponentModel.Category("Appearance")]
        public bool DisableBrowserSpellCheck
        {
            get { return _disableBrowserSpellCheck; }
            set
            {
                _disableBrowserSpellCheck = value;
                // Turning the option off removes the attribute, leaving the browser's default
                // instead of forcing spellcheck on.
                if (_disableBrowserSpellCheck)
                    TextBox.Attributes["spellcheck"] = "false";
                else
                    TextBox.Attributes.Remove("spellcheck");
            }
        }
        private bool _disableBrowserSpellCheck = false;
		/// <summary>
		/// The constructor ensures the default settings for the control are met.
		/// </summary>
		public MultiLineTextSetting()
		{
			// Rows of 12 matches the DefaultValue declared on Rows.
			this.Columns = 50;
			this.TextBox.Rows = 12;
			this.TextBox.TextMode = TextBoxMode.MultiLine;

			// CreateControls draws the label inside the setting cell, so no separate label column
			// is needed.
			ShowLabelColumn = false;
		}

		/// <summary>
		/// CreateControls - This method is called to load up the underlying controls setup appropriately to render.
		/// 
		/// This method IS NOT called until DataBind is called on the parent.
		/// </summary>
		protected override void CreateControls()
		{
			// Builds the whole cell itself without calling base. The cell spans both columns, so
			// the label is written inside it and the text box gets the room a label column would
			// take.
			colSetting.ID = this.ID + "_Setting";
			colSetting.ColumnSpan = 2;

			if (LabelResourceID.HasValue())
				colSetting.Controls.Add(new LiteralControl("<span class='Label'>" + GlobalString(LabelResourceID)));
			else
				colSetting.Controls.Add(new LiteralControl("<span class='Label'>" + LabelText));
			

			if (RightLabelResourceID.HasValue())
				colSetting.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID)));

			if (RightLabelResourceID2.HasValue())
				colSetting.Controls.Add(new LiteralControl(" " + GlobalString(RightLabelResourceID2)));

			// Closes the span opened with the label, after any right-hand labels. Keep these
			// literals in this order so the markup stays balanced.
			colSetting.Controls.Add(new LiteralControl("<br /></span>"));

			// create the control in the column, with the given id
			TextBox.ID = this.ID + "_SettingText";
			TextBox.CssClass = "text";
			TextBox.Width = this.Width;
			colSetting.Controls.Add(TextBox);

			LabelForReadOnlyMode.ID = this.ID + "_ReadOnlyLabel";
			colSetting.Controls.Add(LabelForReadOnlyMode);

			// Add this class' (TextSetting) row to the table
			this.Controls.Add(colSetting);
		}

		/// <summary>
		/// Performes some last minute css class manipulation
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Set after base.OnPreRender so this value replaces any class assigned there.
			colSetting.CssClass = ShortLabelColumn ? "Setting" : "Indent Setting NoLabelColumn";
		}

		/// <summary>
		/// Called to set the focus on the first rendered control
		/// </summary>
		public override void Focus()
		{
			TextBox.Focus();
		}
	}

	/// <summary>
	/// A version of a multiline text setting with expanded HTML behavior, as TextSettingEx is of a
	/// text setting
	/// </summary>
	public class MultiLineTextSettingEx : MultiLineTextSetting
	{
		/// <summary>
		/// Determines if the setting should show its translatable icons
		/// </summary>
		[System.ComponentModel.Bindable(true)]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(false)]
		public bool ShowTranslationControls { get; set; }

		protected override void CreateControls()
		{
			base.CreateControls();
			if (ShowTranslationControls)
				TextSettingEx.AddTranslationControls(colSetting, TextBox, Page, VirtualAppPath);
		}
	}
}
