using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// Extends the TextSetting class to include a drop down of options
	/// </summary>
	public class TextDropDownSetting : TextSetting
	{
		/// <summary>
		/// The underlying DropDownList object for this class, exposed in case users need access to properties not exposed in this interface
		/// </summary>
		public DropDownList DropDownList { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public TextDropDownSetting()
		{
			DropDownList = new DropDownList();
		}

		/// <summary>
		/// Resource string to draw between the label and the dropdown control. So if label was 'Foo' and this was set to 'Bar', the control would render 'Foo Bar [dropdowncontenthere]'
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		[Bindable(true)]
		public string SeperatorResourceID { get; set; }

		/// <summary>
		/// Items in the underlying dropdown
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		[Bindable(true)]
		public ListItemCollection Items
		{
			// This is the live collection, so items added here appear in the drop-down.
			get { return DropDownList.Items; }
		}

		/// <summary>
		/// Selected value in the underlying dropdown
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		[Bindable(true)]
		public string SelectedValue
		{
			get { return DropDownList.SelectedValue; }
			set { DropDownList.SelectedValue = value; }
		}

		/// <summary>
		/// Selected item in the underlying dropdown
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		[Bindable(true)]
		public ListItem SelectedItem
		{
			get { return DropDownList.SelectedItem; }
		}

		/// <summary>
		/// Selected index in the underlying dropdown
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		[Bindable(true)]
		public int SelectedIndex
		{
			get { return DropDownList.SelectedIndex; }
			set { DropDownList.SelectedIndex = value; }
		}

		/// <summary>
		/// CreateControls - This method is called to load up the underlying controls setup appropriately to render.
		/// 
		/// This method IS NOT called until DataBind is called on the parent.
		/// </summary>
		protected override void CreateControls()
		{
			// Base builds the setting cell first, and the drop-down is appended after its
			// controls. ID must be set before this runs, since the drop-down's ID is derived from
			// it.
			base.CreateControls();

			DropDownList.ID = this.ID + "_SettingDropDown";
			if (SeperatorResourceID.HasValue())
				colSetting.Controls.Add(new LiteralControl(" " + GlobalString(SeperatorResourceID) + " "));
			colSetting.Controls.Add(DropDownList);
		}

		/// <summary>
		/// Called to set the focus on the first rendered control
		/// </summary>
		public override void Focus()
		{
			base.Focus();
			// The later Focus call wins, so the drop-down gets focus.
			DropDownList.Focus();
		}

		/// <summary>
		/// Validate the object. Always true for controls
		/// </summary>
		/// <param name="validationGroup"></param>
		/// <param name="reason"></param>
		/// <returns></returns>
		public override bool Validate(string validationGroup, out string reason)
		{
			reason = string.Empty;
			return ((Visible && !ReadOnly && (IsInValidationGroup(validationGroup))) || true);
		}

		/// <summary>
		/// Sets the client control id for this control, so the RequiredFieldValidator will be able to find it and bind to it.
		/// </summary>
		/// <param name="settings"></param>
		protected override void RegisterClientModules(ValidationSettings settings)
		{
			// Points the validator at the drop-down, so a required check tests its selection
			// rather than the text box.
			settings.vcID = DropDownList.ClientID;
		}
	}
}
