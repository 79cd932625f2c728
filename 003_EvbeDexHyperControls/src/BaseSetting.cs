using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// A base class for all control Settings
    /// </summary>
    public abstract class BaseSetting : TableRow
    {
        /// <summary>
        /// Whether you would like the Label cell to be a header cell or not
        /// </summary>
        public static Boolean LabelCellIsHeader = false;

        /// <summary>
        /// The namespace for the web project to use when grabbing resource strings
        /// </summary>
        public static String BaseNamespace = "SMWeb.";

        /// <summary>
        /// The cell containing the control
        /// </summary>
        public TableCell colSetting = new TableCell();

        /// <summary>
        /// The cell containing the label
        /// </summary>
        private TableCell _colLabel; 
        /// <summary>
        /// Created on first access so that a LabelCellIsHeader value set before then decides
        /// between a th and a td. Changing the flag afterwards has no effect on a cell that already
        /// exists.
        /// </summary>
        public TableCell colLabel
        {
            get
            {
                if (_colLabel == null)
                {
                    if (BaseSetting.LabelCellIsHeader)
                    {
                        _colLabel = new TableHeaderCell();
                    }
                    else
                    {
                        _colLabel = new TableCell();
                    }
                }
                return _colLabel;
            }
        }

        /// <summary>
        /// Whether the control has an associated Validation module
        /// </summary>
        /// <param name="settings">The settings that need to be registered</param>
        protected abstract void RegisterClientModules(ValidationSettings settings);

        /// <summary>
        /// The resource ID associated with the Label
        /// </summary>
        private string _labelResourceID;
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.DefaultValue("")]
        public String LabelResourceID
        {
            get { return _labelResourceID; }
            set
            {
                _labelResourceID = value;
                // Before Init, CreateControls applies the label later. After Init the cell must be
                // updated here directly.
                if (_initialized)
                {
                    this.colLabel.Text = this.GlobalString(this.LabelResourceID);
                }
            }
        }

        /// <summary>
        /// The CSS class to apply to the Label cell
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        public String LabelColumnCssClass
        {
            get { return colLabel.CssClass; }
            set { colLabel.CssClass = value; }
        }

        /// <summary>
        /// The CSS class to apply to the Setting cell
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue("")]
        public String SettingColumnCssClass
        {
            get { return colSetting.CssClass; }
            set { colSetting.CssClass = value; }
        }

        /// <summary>
        /// The visible text of the Label
        /// </summary>
        private string _labelText = string.Empty;
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Bindable(true)]
        public String LabelText
        {
            get { return _labelText; } 
            set
            {
                _labelText = value;
                if (_initialized)
                {
                    colLabel.Text = _labelText;
                }
            }
        }

        /// <summary>
        /// The comma separated validation groups this setting belongs to
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Bindable(true)]
        public string ValidationGroup { get; set; }

        /// <summary>
        /// Determines if the Setting is readonly
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Behavior")]
        public virtual bool ReadOnly
        {
            // Kept in ViewState so read-only mode survives postbacks. It defaults to false when
            // unset.
            get { return (bool)(ViewState["__readOnly"] ?? false); }
            set { ViewState["__readOnly"] = value; }
        }

        /// <summary>
        /// Determines if the Setting should show its label column
        /// </summary>
        private bool _showLabelColumn = true;
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Bindable(true)]
        public virtual bool ShowLabelColumn
        {
            get { return _showLabelColumn; }
            set 
            { 
                _showLabelColumn = value;
            }
        }

        /// <summary>
        /// Determines if the Setting Label should be shortened with the standard short Label characteristics
        /// </summary>
        public bool ShortLabelColumn { get; set; }

        /// <summary>
        /// Determines if the Setting Label should be shortened with the standard short (indented) Label characteristics
        /// </summary>
        public bool ShortLabelColumnIndented { get; set; }
        
        /// <summary>
        /// Validates the setting's input.
        /// </summary>
        /// <param name="validationGroup">The group that this Setting is being validated for.</param>
        /// <param name="reason">The error to show the user about this validation failure.</param>
        /// <returns>Whether the setting is valid</returns>
        public virtual bool Validate(string validationGroup, out string reason) 
        {
            reason = "";
            return true;
        }

        /// <summary>
        /// Validates the Setting for empty validation group values
        /// </summary>
        /// <returns>Whether the setting is valid</returns>
        public bool Validate()
        {
            string str;
            // An empty group makes IsInValidationGroup return true, so every setting takes part in
            // this check.
            return Validate("", out str);
        }

        /// <summary>
        /// Determines if the control has a client ID to give a Label control as its For attribute
        /// </summary>
        /// <returns>The ClientID of the control that needs to get focus</returns>
        public virtual string GetClientIDForFocus()
        {
            // Uses the first child of the setting cell. Returns an empty string when the cell has
            // no controls.
            if (this.colSetting.Controls.Count > 0)
            {
                return this.colSetting.Controls[0].ClientID;
            }
            return "";
        }

        /// <summary>
        /// Determines if the settings needs to be focused upon rendering
        /// </summary>
        protected bool isFocused = false;
        public virtual void Focus()
        {
            isFocused = true;
        }

        /// <summary>
        /// Constructor for a setting
        /// </summary>
        protected BaseSetting()
        {

        }

        /// <summary>
        /// Creates controls for a Setting
        /// </summary>
        protected virtual void CreateControls()
        {
            //Setup Label Column
            this.colLabel.ID = this.ID + "_Label";
            // A CssClass set in markup is kept; the default only fills in when none was given.
            if (this.colLabel.CssClass == string.Empty)
                this.colLabel.CssClass = "Indent Fixed";

            // A resource ID takes precedence over LabelText when both are set.
            if (this.LabelResourceID.HasValue())
            {
                this.colLabel.Text = this.GlobalString(this.LabelResourceID);
            }
            else if (this.LabelText.HasValue())
            {
                this.colLabel.Text = this.LabelText;
            }
            this.Controls.Add(this.colLabel);

            //Setup Setting Column
            this.colSetting.ID = this.ID + "_Setting";
            if (this.colSetting.CssClass == string.Empty)
                this.colSetting.CssClass = " Setting";
            this.colSetting.CssClass = this.colSetting.CssClass.Trim();
            this.Controls.Add(this.colSetting);
        }

        /// <summary>
        /// Determines if the setting is in the comma separated validation group
        /// </summary>
        /// <param name="validationGroup">The string representation of the validation groups</param>
        /// <returns>Whether the setting is in the group</returns>
        public bool IsInValidationGroup(string validationGroup)
        {
            //No validation group is provided, so every setting is validated
            if (validationGroup.IsNullOrEmpty())
            {
                // No group requested means every setting is validated.
                return true;
            }

            //Group is provided, and this setting has no group
            if (this.ValidationGroup.IsNullOrEmpty())
            {
                return false;
            }

            //Group is provided, and this setting has one
            foreach (var val in ValidationGroup.SplitAndTrim(','))
            {
                if (val.EqualsInvariant(validationGroup))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Renders a setting
        /// </summary>
        /// <param name="writer">The HTML writer stream</param>
        protected override void Render(HtmlTextWriter writer)
        {
            //Validation setup
            var settings = new ValidationSettings();
            // The label text is sent to the client validator so its messages can name the field.
            settings.lt = this.LabelResourceID.HasValue() ? this.GlobalString(this.LabelResourceID) : this.LabelText;
            // Read-only settings register no client validation modules at all.
            if (!this.ReadOnly)
            {
                this.RegisterClientModules(settings);

                // This events responsibility is to compile and register all of the setting Validation Modules so the current page
                // only requires the modules that are set
                if (this.RecentlyValidated)
                {
                    ClientScriptProxy.Current.RegisterStartupScript(this.Page, this.Page.GetType(), "SelectTab", "Sys.Application.add_init(function() {if (self.valSwitchTab) self.valSwitchTab();});", true);
                    ClientScriptProxy.Current.RegisterStartupScript(this.Page, this.Page.GetType(), "ValidationSettingsPostback", "modules['isPostBack']=" + Page.IsPostBack.ToString().ToLower() + ";", true);
                }

                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Scripts are emitted only when a subclass has set a control id and added at least
                // one module. Each module's text is registered under the module name as key, so it
                // is written only once per page.
                if (settings.vcID.HasValue() && settings.VMs.Count > 0)
                {
                    foreach (string vm in settings.VMs)
                        ClientScriptProxy.Current.RegisterStartupScript(this.Page, this.Page.GetType(), vm, "modules['" + vm + "_txt']='" + EvbeDex.Common.XSS.XSSHelper.SanitizeForScript(GlobalString("~~Validation_" + vm)) + "';\r\n", true);

                    var settingJson = ser.Serialize(settings);
               ClientScriptProxy.Current.RegisterStartupScript(this.Page, this.Page.GetType(), ClientID + "_startup", "$(function() {$vc(" + settingJson + "," + isFocused.ToString().ToLower() + ");});\r\n", true);
                }
            }

            //LabelColumn/SettingColumn layout flexibility, which is useful for settings that are inside an outer cell of a table
            if (!this.ShowLabelColumn)
            {
                // Hiding the label makes the setting cell take the indent class in its place.
                this.colLabel.Visible = this.ShowLabelColumn;
                
                if (this.ShortLabelColumn)
                {
                    this.colSetting.CssClass = "Setting";
                }
                else
                {
                    this.colSetting.CssClass = "Indent Setting";
                }

            }

            //Short/ShortIndent layout flexibility
            if (this.ShortLabelColumn || this.ShortLabelColumnIndented )
            {
                if (this.ShortLabelColumnIndented)
                {
                    this.colLabel.CssClass = "Indent FixedShort";
                }
                else {
                    this.colLabel.CssClass = "FixedShort"; 
                }
            }
            base.Render(writer);
        }

        /// <summary>
        /// Gets the global version of a control resource so it can be used without having an explicit instance of a control (as compared to GetPageResourceString)
        /// </summary>
        /// <param name="id">The ID of the resource string</param>
        /// <returns>The resource string for the given ID</returns>
        protected string GlobalString(string id)
        {
            if (id.IsNullOrEmpty()) return "";
            // "@" ids are looked up globally with the prefix kept. "~" ids are looked up with the
            // prefix removed. Any other id is looked up per page.
            if (id.StartsWithInvariant("@"))
            {
                // Global Resource IDs need to be prefixed with a '@'
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString(id);
            } 
            if (id.StartsWithInvariant("~"))
            {
                return EvbeDex.Common.ResourceManager.GetGlobalResourceString(id.Substring(1));
            }
            return this.GetPageResourceString(id);
        }

        /// <summary>
        /// Gets the resource string based on the enclosing pages name
        /// </summary>
        /// <param name="ID">The ID of the resource string</param>
        /// <returns>The resource string for the given ID</returns>
        private string GetPageResourceString(string ID)
        {
            // Uses the code-behind base type's name. For example, with the BaseNamespace prefix
            // "SMWeb.", a page type "SMWeb.Admin.Users" becomes "Admin.Users", and the key "X"
            // becomes "Admin.Users_X".
            string BaseName = Page.GetType().BaseType.ToString();
            if (BaseName.StartsWith(BaseNamespace))
                BaseName = BaseName.Substring(BaseNamespace.Length);

            return EvbeDex.Common.ResourceManager.GetGlobalResourceString(String.Format("{0}_{1}", BaseName, ID), String.Format("{0}_", BaseName));
        }

        /// <summary>
        /// Handles the control's Init event
        /// </summary>
        /// <param name="e">The incoming eventargs</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Controls are built during Init, before view state loads, so the child controls can
            // restore their own state. The setters check _initialized to decide whether to update
            // the cells directly.
            CreateControls();
            _initialized = true;
        }

        /// <summary>
        /// Determines if the Setting is initialized and ready to use
        /// </summary>
        protected bool _initialized = false;

        /// <summary>
        /// The path to the virtual application
        /// </summary>
        protected string VirtualAppPath
        {
            get
            {
                string sVirtualAppPath = string.Empty;
                if (HttpContext.Current != null && HttpContext.Current.Request != null)
                {
                    // ensure the start and end of the path has a '/' else urls generated are invalid
                    string path = HttpContext.Current.Request.ApplicationPath;
                    // The result always starts and ends with "/". For example, "/app" becomes
                    // "/app/", and the root stays "/".
                    if (!path.StartsWith("/"))
                        path = "/" + path;
                    if (!path.EndsWith("/"))
                        path = path + "/";
                    sVirtualAppPath = path;
                }
                return sVirtualAppPath;
            }
        }

        public bool RecentlyValidated;
    }
}
