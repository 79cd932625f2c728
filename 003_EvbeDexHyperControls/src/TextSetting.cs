using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common.Text;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A setting that contains a freeform text input
    /// </summary>
    [ToolboxData("<{0}:TextSetting runat=\"server\" />")]
    public class TextSetting : BaseSetting
    {
        /// <summary>
        /// All of the invalid file chars
        /// </summary>
        private static char[] InvalidChars = new char[] { '/', ':', '*', '?', '|', '<', '>', '\"' };

        /// <summary>
        /// All of the invalid file chars including the backslash for folder edits
        /// </summary>
        private static char[] InvalidCharsPlusBackslash = new char[] { '/', ':', '*', '?', '|', '<', '>', '\"', '\\' };

        /// <summary>
        /// Constructor for a Text Setting
        /// </summary>
        public TextSetting()
        {
            // Created in the constructor so that Text and Columns can be set from markup before
            // Init.
            this.TextBox = new TextBox();
            this.LabelForReadOnlyMode = new Label();
        }

        /// <summary>
        /// The textbox to use for the setting
        /// </summary>
        public TextBox TextBox { get; private set; }

        /// <summary>
        /// The label to use in readonly mode
        /// </summary>
        public Label LabelForReadOnlyMode { get; private set; }
        
        /// <summary>
        /// Gets or sets the text in the textbox/label depending on readonly mode
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Bindable(true)]
        public String Text
        {
            get
            {
                // Both controls are kept in step by the setter, but reads come from the one that
                // is shown.
                return ReadOnly ? LabelForReadOnlyMode.Text : TextBox.Text;
            }
            set
            {
                TextBox.Text = value;
                LabelForReadOnlyMode.Text = value;
            }
        }

        /// <summary>
        /// Determines the minimum length of the setting input
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.DefaultValue(0)]
        public int MinLength { get; set; }

        /// <summary>
        /// Gets or sets the number of columns in the list.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(14)]
        public int Columns
        {
            get
            {
                return TextBox.Columns;
            }
            set
            {
                TextBox.Columns = value;
            }
        }

        /// <summary>
        /// The maximum number of characters that can be entered into the tags
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Category("Behavior")]
        public int MaxLength
        {
            get
            {
                return TextBox.MaxLength;
            }
            set
            {
                TextBox.MaxLength = value;
            }
        }

        /// <summary>
        /// Whether this setting is required or not
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool RequiresValue { get; set; }

        /// <summary>
        /// Determines the width of this setting textbox
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public Unit TextBoxWidth
        {
            get { return TextBox.Width; }
            set { TextBox.Width = value; }
        }

        /// <summary>
        /// Whether this setting is validated as a filename or not
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool RequiresNoInvalidChars { get; set; }

        /// <summary>
        /// Whether this setting is validated as a filename with a backslash or not
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool RequiresNoInvalidCharsOrBackslash { get; set; }

        /// <summary>
        /// Whether this setting is validated as a filename without spaces or not
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool RequiresNoSpaces { get; set; }

        /// <summary>
        /// Whether this setting must not be an email address or not
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool RequiresNotEmail { get; set; }

        /// <summary>
        /// Whether this setting is required to be an email address or not
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool RequiresEmail { get; set; }

        /// <summary>
        /// The ID of another Setting to indicate that this Setting becomes required if that setting is checked
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        public string RequiredIfChecked { get; set; }

        /// <summary>
        /// The resource of the text to go next to the Setting
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        private string _rightLabelResourceID;
        private LiteralControl _rightLabelLiteral;
        public string RightLabelResourceID
        {
            get { return _rightLabelResourceID; }
            set 
            { 
                _rightLabelResourceID = value;
                if (_initialized)
                {
                    _rightLabelLiteral.Text = " " + this.GlobalString(value);
                }
            }
        }

        /// <summary>
        /// The resource of the text2 to go next to the Setting
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        public string RightLabelResourceID2 { get; set; }

        /// <summary>
        /// The autocomplete behavior of the text box
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.DefaultValue(AutoCompleteType.None)]
        public AutoCompleteType AutoCompleteType { get { return TextBox.AutoCompleteType; } set { TextBox.AutoCompleteType = value; } }

        /// <summary>
        /// The textbox's mode: single line, multiple lines or password
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        public TextBoxMode TextMode { get { return TextBox.TextMode; } set { TextBox.TextMode = value; } }

        /// <summary>
        /// Marks the textbox with the "GrowBox" class, for the page's script to grow with its text
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool GrowBox { get; set; }

        /// <summary>
        /// The number of table columns the setting cell spans
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public int ColumnSpan { get { return colSetting.ColumnSpan; } set { colSetting.ColumnSpan = value; } }

        /// <summary>
        /// Starts the textbox on a new line of the setting cell
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AddNewLine { get; set; }

        /// <summary>
        /// The writing direction of the textbox
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public ContentDirection Direction { get; set; }

        /// <summary>
        /// Shows that the setting still has no value by colouring its textbox
        /// </summary>
        public virtual void HighlightNotSetControl()
        {
            TextBox.BackColor = System.Drawing.Color.FromArgb(246, 251, 207);
        }

        /// <summary>
        /// Creates the Tag input
        /// </summary>
        protected override void CreateControls()
        {
            base.CreateControls();

            this.TextBox.ID = this.ID + "_SettingText";
            this.TextBox.CssClass = "text";
            // The row's own Width is copied onto the textbox unless TextBoxWidth was set.
            if (this.TextBox.Width.IsEmpty)
                this.TextBox.Width = Width;
            if (GrowBox)
                this.TextBox.CssClass += " GrowBox";
            if (Direction != ContentDirection.NotSet)
                this.TextBox.Attributes["dir"] = Direction == ContentDirection.RightToLeft ? "rtl" : "ltr";
            if (AddNewLine)
                this.colSetting.Controls.Add(new LiteralControl("<br />"));
            this.colSetting.Controls.Add(this.TextBox);

            //Add this last so its ensured of the respective index no matter what other settings
            //one inherits from this class.
            this._rightLabelLiteral = new LiteralControl();
            if (RightLabelResourceID.HasValue())
            {
                this._rightLabelLiteral.Text = " " + this.GlobalString(RightLabelResourceID);
            }
            this.colSetting.Controls.Add(this._rightLabelLiteral);
            if (RightLabelResourceID2.HasValue())
            {
                this.colSetting.Controls.Add(new LiteralControl(" " + this.GlobalString(RightLabelResourceID2)));
            }
            // The read-only label is added last. Render switches visibility between it and the
            // textbox.
            LabelForReadOnlyMode.ID = ID + "_ReadOnlyLabel";
            this.colSetting.Controls.Add(LabelForReadOnlyMode);
        }

        /// <summary>
        /// Determines if the setting has a client ID to focus
        /// </summary>
        /// <returns>The Client ID</returns>
        public override string GetClientIDForFocus()
        {
            return TextBox.ClientID;
        }

        /// <summary>
        /// Sets focus on this setting
        /// </summary>
        public override void Focus()
        {
            base.Focus();
            TextBox.Focus();
        }

        /// <summary>
        /// Validates the setting's input
        /// </summary>
        /// <param name="validationGroup">The group that this Setting is being validated for.</param>
        /// <param name="reason">The error to show the user about this validation failure.</param>
        /// <returns>Whether the setting is valid</returns>
        public override bool Validate(string validationGroup, out string reason)
        {
            reason = String.Empty;

            //Validation group has to be correct, and this setting must be visible on the form
            if (this.ReadOnly || !this.IsInValidationGroup(validationGroup) || !this.Visible)
            {
                return true;
            }

            //Check for Invalid Chars
            if (this.RequiresNoInvalidChars && this.TextBox.Text.IndexOfAny(TextSetting.InvalidChars) != -1)
            {
                reason = String.Format(this.GlobalString("@Validation_InvalidChars"), this.GlobalString(this.LabelResourceID));
                return false;
            }

            //Check for spaces
            if (this.RequiresNoSpaces && this.TextBox.Text.IndexOf(' ') != -1)
            {
                reason = String.Format(this.GlobalString("@Validation_NoSpaces"), this.GlobalString(this.LabelResourceID));
                return false;
            }

            //Check for Invalid Chars or backslashes
            if (this.RequiresNoInvalidCharsOrBackslash && this.TextBox.Text.IndexOfAny(TextSetting.InvalidCharsPlusBackslash) != -1)
            {
                reason = String.Format(this.GlobalString("@Validation_InvalidCharsPlusBackslash"), this.GlobalString(this.LabelResourceID));
                return false;
            }

            //Check for Empty value.
            if (this.RequiresValue && TextBox.Text.Trim().IsNullOrEmpty())
            {
                reason = String.Format(this.GlobalString("@Validation_NotBlank"), this.GlobalString(this.LabelResourceID));
                return false;
            }

            //Check for value being an Email, when one is required or given
            if ((this.RequiresValue || !TextBox.Text.IsNullOrEmpty()) && this.RequiresEmail && !EmailParser.IsValidEmail(TextBox.Text))
            {
                reason = String.Format(this.GlobalString("@Validation_Email"), this.GlobalString(this.LabelResourceID));
                return false;
            }

            //Check for value not being an Email
            if (this.RequiresNotEmail && TextBox.Text.Contains("@"))
            {
                reason = String.Format(this.GlobalString("@Validation_NotEmail"), this.GlobalString(this.LabelResourceID));
                return false;
            }

            //Check for Required value if another setting is checked
            if (this.RequiredIfChecked.HasValue())
            {
                // Searches only within the parent naming container. A missing or non-checkbox
                // control skips this rule.
                CheckBoxSetting control = this.Parent.FindControl(RequiredIfChecked) as CheckBoxSetting;
                if (control != null && control.Checked && TextBox.Text.IsNullOrEmpty())
                {
                    reason = String.Format(this.GlobalString("@Validation_RequiredIfChecked"), this.GlobalString(this.LabelResourceID));
                    return false;
                }
            }

            //Check for MinLength of value
            if (this.MinLength != 0 && this.TextBox.Text.Length < this.MinLength)
            {
                reason = String.Format(this.GlobalString("@Validation_TooShort"), this.GlobalString(this.LabelResourceID), this.MinLength);
                return false;
            }

            //Check for MaxLength of value
            if (this.MaxLength != 0 && this.TextBox.Text.Length > this.MaxLength)
            {
                reason = String.Format(this.GlobalString("@Validation_TooLong"), this.GlobalString(this.LabelResourceID), this.MaxLength);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Renders the control
        /// </summary>
        /// <param name="output">The HTML writer stream</param>
        protected override void Render(HtmlTextWriter output)
        {
            // Only one of the textbox and read-only label renders. This is set at render time so
            // it follows ReadOnly as it stands then.
            this.TextBox.Visible = !ReadOnly;
            this.LabelForReadOnlyMode.Visible = ReadOnly;
            
            base.Render(output);
        }

        /// <summary>
        /// Registers the client modules that will be used on the page
        /// </summary>
        /// <param name="settings">The object that holds all of the Validation modules</param>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            // Optional fields get vmOptional ahead of the other modules.
            if (!this.RequiresValue)
            {
                settings.VMs.Add("vmOptional");
            }

            settings.vcID = TextBox.ClientID;
            if (this.RequiresValue)
            {
                settings.VMs.Add("vmNotBlank");
            }
            if (this.RequiresNotEmail)
            {
                settings.VMs.Add("vmNotEmail");
            }
            if (this.RequiresEmail)
            {
                settings.VMs.Add("vmEmail");
            }
            if (this.RequiresNoInvalidChars)
            {
                settings.VMs.Add("vmNoInvalidChars");
            }
            if (this.RequiresNoInvalidCharsOrBackslash)
            {
                settings.VMs.Add("vmNoInvalidCharsOrBackslash");
            }
            if (this.RequiresNoSpaces)
            {
                settings.VMs.Add("vmNoSpaces");
            }
            if (this.RequiredIfChecked.HasValue())
            {
                CheckBoxSetting control = this.Parent.FindControl(RequiredIfChecked) as CheckBoxSetting;
                if (control != null)
                {
                    settings.VMs.Add("vmRequiredIfChecked");
                    // Passes the checkbox's client id so the browser rule can read its state.
                    settings.VPs["vmRequiredCheckbox"] = control.CheckBox.ClientID;
                }
            }

            settings.VPs["vmRequired"] = this.RequiresValue;
            if (this.MinLength > 0)
            {
                settings.VMs.Add("vmMinLength");
                settings.VPs["vmMinLength"] = this.MinLength;
            }
        }
    }

    /// <summary>
    /// A version of a text setting with expanded HTML behavior
    /// </summary>
    public class TextSettingEx : TextSetting
    {
        /// <summary>
        /// Constructor for a TextSettingExpanded
        /// </summary>
        public TextSettingEx() :  base() {}

        /// <summary>
        /// Determines if the setting should show its translatable icons
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowTranslationControls { get; set; }

        /// <summary>
        /// Creates the controls for this setting
        /// </summary>
        protected override void CreateControls()
        {
            base.CreateControls();
            if (ShowTranslationControls)
                AddTranslationControls(this.colSetting, this.TextBox, this.Page, VirtualAppPath);
        }

        /// <summary>
        /// Adds the translatable-token icons for the textbox to the setting cell
        /// </summary>
        internal static void AddTranslationControls(TableCell colSetting, TextBox TextBox, Page Page, string VirtualAppPath)
        {
            LinkButton tokensButton = new LinkButton();
            tokensButton.Text = "<span class='icon icon-translate2'></span>";
            tokensButton.CssClass = "inline-icon";
            // The client id is embedded in the onclick script so the popup works on this
            // setting's textbox.
            tokensButton.Attributes.Add("onclick", string.Format("ShowTranslationTokens('{0}'); return false;", TextBox.ClientID));

            LinkButton newTokenButton = new LinkButton();
            newTokenButton.Text = "<span class='icon icon-newticket'></span>";
            newTokenButton.Attributes.Add("onclick", string.Format("ShowNewTranslationToken('{0}'); return false;", TextBox.ClientID));
            newTokenButton.CssClass = "inline-icon";

            colSetting.Controls.Add(tokensButton);
            colSetting.Controls.Add(newTokenButton);

            string script = string.Format(@"function ShowTranslationTokens(element)
                {{ SpawnHyperWindowWithElement('{0}UserControls/Popups/frmInsertTranslatableToken.aspx', 500, 350, null, $get(element)); }}
                function ShowNewTranslationToken(element)
                {{ SpawnHyperWindowWithElement('{0}UserControls/Popups/frmAddTranslatableString.aspx?mode=insert', 500, 350, null, $get(element)); }}", VirtualAppPath);
            // Registered under a fixed key, so several instances on one page emit the
            // functions only once.
            Page.ClientScript.RegisterClientScriptBlock(typeof(TextSettingEx), "translatabletokens", script, true);
        }
    }

    /// <summary>
    /// Defines a setting that contains an IP range
    /// </summary>
    public class IPSettingRange : TextSetting
    {
        public IPSettingRange()
        {
            this.Columns = 15;
            TextBox2.Columns = 15;
        }

        /// <summary>
        /// The second textbox that is part of the IP range setting
        /// </summary>
        public TextBox TextBox2 = new TextBox();

        /// <summary>
        /// Gets or sets the Text in textbox2
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        public String Text2
        {
            get
            {
                return TextBox2.Text;
            }
            set
            {
                TextBox2.Text = value;
            }
        }

        /// <summary>
        /// Registers Client Modules for validation of the setting
        /// </summary>
        /// <param name="settings">The settings to register</param>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            settings.VMs.Add("vmIP");
            settings.VMs.Add("vmIPRange");
            settings.VPs["vmIPRange"] = TextBox2.ClientID;
        }

        /// <summary>
        /// Creates the controls for the IP Range setting
        /// </summary>
        protected override void CreateControls()
        {
            base.CreateControls();
            // Rebuilds the cell from scratch. This drops the right-label literal that the base
            // class added, and lays out as: first box or its read-only label, " - ", second box,
            // then optional labels.
            colSetting.Controls.Clear();
            colSetting.Controls.Add(TextBox);
            colSetting.Controls.Add(LabelForReadOnlyMode);
            colSetting.Controls.Add(new LiteralControl(" - "));
            TextBox2.ID = this.ID + "_SettingText2";
            TextBox2.CssClass = "text";
            colSetting.Controls.Add(TextBox2);
            if (this.RightLabelResourceID.HasValue())
            {
                colSetting.Controls.Add(new LiteralControl(" " + this.GlobalString(this.RightLabelResourceID)));
            }
            if (RightLabelResourceID2.HasValue())
            {
                colSetting.Controls.Add(new LiteralControl(" " + this.GlobalString(this.RightLabelResourceID2)));
            }
        }

        /// <summary>
        /// In read-only mode the second box shows its value but takes no input.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            TextBox2.ReadOnly = ReadOnly;
            base.Render(output);
        }

        /// <summary>
        /// Determines if the setting has an IP address as its input
        /// </summary>
        /// <returns>Whether the setting has an IP address</returns>
        public bool HasIP()
        {
            System.Net.IPAddress ip;
            // The four-part check rejects forms that TryParse alone accepts, such as "10.1" or
            // IPv6 text. Both boxes must pass.
            if (this.TextBox.Text.Split(new char[] { '.' }).Length != 4 || !System.Net.IPAddress.TryParse(TextBox.Text, out ip))
            {
                return false;
            }
            if (this.TextBox2.Text.Split(new char[] { '.' }).Length != 4 || !System.Net.IPAddress.TryParse(TextBox2.Text, out ip))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates the setting's input
        /// </summary>
        /// <param name="validationGroup">The group that this Setting is being validated for.</param>
        /// <param name="reason">The error to show the user about this validation failure.</param>
        /// <returns>Whether the setting is valid</returns>
        public override bool Validate(string validationGroup, out string reason)
        {
            reason = String.Empty;

            //Determine if the validation module belongs to this setting, and the setting is visible/editable.
            if (!this.Visible || this.ReadOnly || !this.IsInValidationGroup(validationGroup))
            {
                return true;
            }

            //Check IP before range (P1 before P2 simplicity)
            if (!base.Validate(validationGroup, out reason)) { return false; }

            //Check for valid input
            System.Net.IPAddress ip;
            // Each box is checked only when a value is required or the box is non-empty, so an
            // optional blank range passes.
            if (this.RequiresValue || !TextBox.Text.IsNullOrEmpty())
            {
                if (this.TextBox.Text.Split(new char[] { '.' }).Length != 4 || !System.Net.IPAddress.TryParse(TextBox.Text, out ip))
                {
                    reason = String.Format(this.GlobalString("@Validation_IP"), this.GlobalString(this.LabelResourceID));
                    return false;
                }
            }
            //Check for valid input
            if (this.RequiresValue || !TextBox2.Text.IsNullOrEmpty())
            {
                if (this.TextBox2.Text.Split(new char[] { '.' }).Length != 4 || !System.Net.IPAddress.TryParse(TextBox2.Text, out ip))
                {
                    reason = String.Format(this.GlobalString("@Validation_IP"), this.GlobalString(this.LabelResourceID));
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Defines a setting that contains an IP
    /// </summary>
    public class IPSetting : TextSetting
    {
        /// <summary>
        /// Constructor for an IP setting
        /// </summary>
        public IPSetting()
        {
            this.Columns = 15;
        }

        /// <summary>
        /// Registers Client Modules for validation of the setting
        /// </summary>
        /// <param name="settings">The settings to register</param>
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            base.RegisterClientModules(settings);
            settings.VMs.Add("vmIP");
        }

        /// <summary>
        /// Determines if the setting has an IP addres as its input
        /// </summary>
        /// <returns>Whether the setting has an IP address</returns>
        public bool HasIP()
        {
            System.Net.IPAddress ip;
            if (this.TextBox.Text.Split(new char[] { '.' }).Length != 4 || !System.Net.IPAddress.TryParse(TextBox.Text, out ip))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates the setting's input
        /// </summary>
        /// <param name="validationGroup">The group that this Setting is being validated for.</param>
        /// <param name="reason">The error to show the user about this validation failure.</param>
        /// <returns>Whether the setting is valid</returns>
        public override bool Validate(string validationGroup, out string reason)
        {
            reason = String.Empty;

            //Determine if the validation module belongs to this setting, and the setting is visible/editable.
            if (!this.Visible || this.ReadOnly || !this.IsInValidationGroup(validationGroup))
            {
                return true;
            }

            //Check default TextBox before specific IP
            if (!base.Validate(validationGroup, out reason)) { return false; }

            //Check for Required or blank value
            if (this.RequiresValue || !TextBox.Text.IsNullOrEmpty())
            {
                System.Net.IPAddress ip;
                // Requires exactly four dot-separated parts as well as a successful parse. For
                // example, "1.2.3" fails.
                if (this.TextBox.Text.Split(new char[] { '.' }).Length != 4 || !System.Net.IPAddress.TryParse(TextBox.Text, out ip))
                {
                    reason = String.Format(this.GlobalString("@Validation_IP"), this.GlobalString(this.LabelResourceID));
                    return false;
                }
            }
            return true;
        }
    }
}
