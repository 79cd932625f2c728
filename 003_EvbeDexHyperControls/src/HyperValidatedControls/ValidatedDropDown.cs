/*
 * Wraps a DropDownList and a Label as child controls, showing the list when the control is
 * editable and the label in read-only mode. Selection properties and the SelectedIndexChanged
 * event pass through to the inner list, and setting SelectedValue also updates the label text.
 * Validation, on the server and through the client module settings, only checks that a value was
 * chosen when RequiresValue is on.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;
using EvbeDex.Common;

namespace EvbeDex.HyperControls.HyperValidatedControls
{
    public class ValidatedDropDown : ValidatedControlBase
    {
        public DropDownList DropDownList = new DropDownList();
        public Label LabelForReadOnlyMode = new Label();

        public event EventHandler SelectedIndexChanged
        {
            add { DropDownList.SelectedIndexChanged += value; }
            remove { DropDownList.SelectedIndexChanged -= value; }
        }

        [DefaultValue(false), Category("Behavior"), Bindable(true)]
        public bool RequiresValue { get; set; }

        [DefaultValue(false), Category("Behavior"), Bindable(true)]
        public bool AutoPostBack
        {
            get { return DropDownList.AutoPostBack; }
            set { DropDownList.AutoPostBack = value; }
        }

        [DefaultValue(""), Category("Appearance"), Bindable(true)]
        public ListItemCollection Items
        {
            get { return DropDownList.Items; }
        }

        [DefaultValue(""), Category("Appearance"), Bindable(true)]
        public string SelectedValue
        {
            get { return DropDownList.SelectedValue; }
            set
            {
                DropDownList.SelectedValue = value;
                // When SelectedItem is null after the assignment, the label falls back to showing
                // the raw value.
                if (DropDownList.SelectedItem != null)
                    LabelForReadOnlyMode.Text = DropDownList.SelectedItem.Text;
                else
                    LabelForReadOnlyMode.Text = value;
            }
        }

        [DefaultValue(""), Category("Appearance"), Bindable(true)]
        public ListItem SelectedItem
        {
            get { return DropDownList.SelectedItem; }
        }

        [DefaultValue(""), Category("Appearance"), Bindable(true)]
        public int SelectedIndex
        {
            get { return DropDownList.SelectedIndex; }
            set { DropDownList.SelectedIndex = value; }
        }

        [DefaultValue(""), Category("Appearance"), Bindable(true)]
        public int? SelectedValueInt
        {
            get
            {
                // Returns null for an empty or non-numeric value; '42' gives 42, '-1' gives -1 and
                // 'abc' gives null.
                int i; bool isInt = int.TryParse(this.SelectedValue, out i);
                if (isInt) return i; else return null;
            }
        }

        protected override void CreateControls()
        {
            base.CreateControls();
            // Child IDs derive from this control's ID, so an ID of 'country' gives 'country_ddl'
            // and 'country_readonly'.
            DropDownList.ID = this.ID + "_ddl";
            this.Controls.Add(DropDownList);

            LabelForReadOnlyMode.ID = this.ID + "_readonly";
            this.Controls.Add(LabelForReadOnlyMode);
        }

        public override void Focus()
        {
            ValidatedControlBase.DoFocus(DropDownList);
        }

        public override bool Validate(string validationGroup)
        {
            if (!this.Visible || this.ReadOnly || !this.IsInValidationGroup(validationGroup)) return true;

            if (RequiresValue && DropDownList.SelectedValue.IsNullOrEmpty())
                return false;
            // '-1' is treated as no selection, so a placeholder item with value -1 fails a
            // required check just as an empty value does.
            if (RequiresValue && DropDownList.SelectedValue == "-1")
  return false;
            return true;
        }

        protected override void Render(HtmlTextWriter output)
        {
            // Visibility is set at render time, so a change to ReadOnly made at any point before
            // rendering still picks the right child.
            DropDownList.Visible = !ReadOnly;
            LabelForReadOnlyMode.Visible = ReadOnly;
            base.Render(output);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            // Client validation targets the inner list's ClientID rather than this wrapper, and
            // gets vmNotBlank only when a value is required.
            settings.vcID = DropDownList.ClientID;
            if (RequiresValue) settings.VMs.Add("vmNotBlank");
        }
    }
}
