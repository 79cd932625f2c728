using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// Extends the BaseSetting class to include a pair of dropdown lists and a textual seperator between them
	/// </summary>
	public class DoubleDropDownSetting : BaseSetting
	{
		/// <summary>
		/// Public fields: a list replaced after CreateControls leaves the old one in the control
		/// tree, and the IDs given there overwrite any set earlier.
		/// </summary>
		public DropDownList DropDownList1 = new DropDownList();
		public DropDownList DropDownList2 = new DropDownList();

		/// <summary>
		/// Constructor
		/// </summary>
		public DoubleDropDownSetting()
			: base()
		{
		}

		/// <summary>
		/// Resource string to draw between the label and the dropdown control. So if label was 'Foo', DropDownList1 dropdowncontent1, and this was set to 'Bar', DropDownList2 contained 'dropdowncontent2', the control would render 'Foo dropdowncontent1 Bar dropdowncontent2'
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public string SeperatorResourceID { get; set; }

		/// <summary>
		/// Items in the underlying dropdown
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public ListItemCollection Items1
		{
			// These are the live collections of each list, so fill them before render.
			get { return DropDownList1.Items; }
		}

		/// <summary>
		/// Items in the underlying dropdown
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public ListItemCollection Items2
		{
			get { return DropDownList2.Items; }
		}

		/// <summary>
		/// Selected value in the underlying dropdown
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public string SelectedValue1
		{
			get { return DropDownList1.SelectedValue; }
			set { DropDownList1.SelectedValue = value; }
		}

		/// <summary>
		/// Selected value in the underlying dropdown
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public string SelectedValue2
		{
			get { return DropDownList2.SelectedValue; }
			set { DropDownList2.SelectedValue = value; }
		}

		/// <summary>
		/// Selected item in the underlying dropdown
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public ListItem SelectedItem1
		{
			get { return DropDownList1.SelectedItem; }
		}

		/// <summary>
		/// Selected item in the underlying dropdown
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public ListItem SelectedItem2
		{
			get { return DropDownList2.SelectedItem; }
		}

		/// <summary>
		/// Selected index in the underlying dropdown
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public int SelectedIndex1
		{
			get { return DropDownList1.SelectedIndex; }
			set { DropDownList1.SelectedIndex = value; }
		}

		/// <summary>
		/// Selected index in the underlying dropdown
		/// </summary>
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public int SelectedIndex2
		{
			get { return DropDownList2.SelectedIndex; }
			set { DropDownList2.SelectedIndex = value; }
		}

		/// <summary>
		/// CreateControls - This method is called to load up the underlying controls setup appropriately to render.
		/// 
		/// This method IS NOT called until DataBind is called on the parent.
		/// </summary>
		protected override void CreateControls()
		{
			// Controls render in this order: first list, the separator text padded with a space on
			// each side, then the second list. Both IDs come from this.ID, so set it before
			// CreateControls.
			base.CreateControls();

			DropDownList1.ID = this.ID + "_SettingDropDown1";
			colSetting.Controls.Add(DropDownList1);

			// Separate the two dropdowns with the string.
			colSetting.Controls.Add(new LiteralControl(" " + GlobalString(SeperatorResourceID) + " "));

			DropDownList2.ID = this.ID + "_SettingDropDown2";
			colSetting.Controls.Add(DropDownList2);
		}

		/// <summary>
		/// Called to set the focus on the first rendered control
		/// </summary>
		public override void Focus()
		{
			base.Focus();
			// The later Focus call wins, so the first list gets focus.
			DropDownList1.Focus();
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
			// Only the first list is bound to the validator, so a required check sees only its
			// selection.
			settings.vcID = DropDownList1.ClientID;
		}
	}
}
