using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A labelled drop-down list. In read-only mode it shows a label instead.
    /// </summary>
    [ToolboxData("<{0}:DropDownSetting runat=\"server\" />")]
	public class DropDownSetting : BaseSetting
	{
        /// <summary>
        /// Fires when the selection has changed
        /// </summary>
        public event System.EventHandler SelectedIndexChanged
        {
            add
            {
                // Handlers are forwarded to the inner DropDownList, so they are attached to the
                // child control.
                this.DropDownList.SelectedIndexChanged += value;
            }
            remove
            {
                this.DropDownList.SelectedIndexChanged -= value;
            }
        }

        /// <summary>
        /// Resource string ID for a label that shows to the right of the target control
        /// </summary>
        public string RightLabelResourceID
        {
            get { return this._rightLabelResourceID; }
            set
            {
                this._rightLabelResourceID = value;
                
                // Since the page_load event happens after we are supposed to add the control, we must make sure to
                // only do the following if the page_load event has already happened.
                if (this._initialized)
                {
                    // Before the controls are created, the literal does not exist yet.
                    // CreateControls applies the value at that point instead.
                    this._rightLabelLiteral.Text = " " + GlobalString(value);
                }
            }
        }
        /// <summary>
        /// Resource string ID for a label that shows to the right of the target control
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        private string _rightLabelResourceID;
        /// <summary>
        /// The literal control that will contain the text for the right label
        /// </summary>
        private LiteralControl _rightLabelLiteral;

        /// <summary>
        /// Indicates whether or not this field requires a value
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool RequiresValue
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether or not this control is auto post back
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AutoPostBack
        {
            get { return this.DropDownList.AutoPostBack; }
            set { this.DropDownList.AutoPostBack = value; }
        }

        /// <summary>
        /// Gets the items that are contained in the drop down
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public ListItemCollection Items
        {
            get { return this.DropDownList.Items; }
        }

        /// <summary>
        /// Gets/sets the selected item by value
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string SelectedValue
        {
            get{ return this.DropDownList.SelectedValue; }
            set
            {
                // Setting a value that is not in Items makes the DropDownList throw, either here
                // or when it renders, depending on when items are bound.
                this.DropDownList.SelectedValue = value;
                if(this.DropDownList.SelectedItem != null)
                {
                    this.LabelForReadOnlyMode.Text = this.DropDownList.SelectedItem.Text;
                }
                else
                {
                    // If no item is selected, the read-only label falls back to showing the raw
                    // value.
                    this.LabelForReadOnlyMode.Text = value;
                }
            }
        }

        /// <summary>
        /// Gets the selected item
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public ListItem SelectedItem
        {
            get{ return this.DropDownList.SelectedItem; }
        }

        /// <summary>
        /// Gets/sets the selected item by index
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public int SelectedIndex
        {
            get{ return this.DropDownList.SelectedIndex; }
            set{ this.DropDownList.SelectedIndex = value; }
        }

        /// <summary>
        /// Returns the SelectedValue after trying to convert it to an int.  If it can't convert to an int, then it will return null
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public int? SelectedValueInt
        {
            get
            {
                int value;
                // This returns null for an empty selection and for any non-integer value.
                if(int.TryParse(this.SelectedValue, out value))
                {
                    return value;
                }
                return null;
            }
        }
        
        /// <summary>
        /// Creates the underlying controls for this UserControl
        /// </summary>
        protected override void CreateControls()
        {
            base.CreateControls();
            // The child IDs are derived from this control's ID, so ID has to be set before the
            // controls are created.
            this.DropDownList.ID = this.ID + "_SettingDropDown";
            this.colSetting.Controls.Add(this.DropDownList);
            
            // Right Label
            this._rightLabelLiteral = new LiteralControl();
            // The label is added even when it has no text, which keeps the child order fixed.
            if (this.RightLabelResourceID.HasValue()){
                this._rightLabelLiteral.Text = " " + GlobalString(this.RightLabelResourceID);
            }
            this.colSetting.Controls.Add(this._rightLabelLiteral);
            
            this.LabelForReadOnlyMode.ID = this.ID + "_ReadOnlyLabel";
            this.colSetting.Controls.Add(this.LabelForReadOnlyMode);

        }

        /// <summary>
        /// Sets the focus to the DropDownList of this setting
        /// </summary>
        public override void Focus()
        {
            this.DropDownList.Focus();
        }

        /// <summary>
        /// Validates this setting based on its validation rules
        /// </summary>
        /// <param name="validationGroup">The validation group that is being validated</param>
        /// <param name="reason">OUT reason describing why it isn't valid (if it isn't)</param>
        /// <returns>True if it is valid, false if it is not</returns>
        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;
            // Hidden and read-only fields always pass, as do fields outside the requested
            // validation group.
            if (Visible == false ||
                ReadOnly ||
                IsInValidationGroup(validationGroup) == false)
            {
                return true;
            }

            if (RequiresValue)
            {
                // An empty value and the value "-1" both count as no value, so a "-1" item can
                // serve as a placeholder prompt. The reason text is left empty in both cases.
                if (DropDownList.SelectedValue.IsNullOrEmpty())
                {
                    return false;
                }

                if (DropDownList.SelectedValue == "-1")
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Render override to manage the LabelForReadonlyMode and the DropDown visibilities
        /// </summary>
        /// <param name="output">the text output to append to</param>
        protected override void Render(System.Web.UI.HtmlTextWriter output)
        {
            // Only one of the two controls is rendered, chosen by the current ReadOnly value.
            this.DropDownList.Visible = !ReadOnly;
            this.LabelForReadOnlyMode.Visible = ReadOnly;
            base.Render(output);
        }

        /// <summary>
        /// Registers the client validation modules for the control
        /// </summary>
        /// <param name="settings"></param>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            settings.vcID = this.DropDownList.ClientID;
            // On the client side, only the not-blank check is registered. The server-side
            // rejection of "-1" has no client-side counterpart here.
            if (this.RequiresValue)
            {
                settings.VMs.Add("vmNotBlank");
            }
        }
        /// <summary>
        /// The DropDownList that holds this control's value
        /// </summary>
        public DropDownList DropDownList = new DropDownList();
        /// <summary>
        /// The Label displayed when the ReadOnly flag is true
        /// </summary>
        public Label LabelForReadOnlyMode = new Label();
	}
}
