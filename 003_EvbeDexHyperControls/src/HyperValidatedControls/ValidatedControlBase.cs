/*
 * Base panel for input controls that validate on the server and set up validation in the browser.
 * OnInit calls CreateControls once to build the children. Subclasses report server results through
 * Validate and describe client checks by filling a ValidationSettings object in
 * RegisterClientModules. Unless the control is read-only, Render collects those settings,
 * registers a message text for each module and a $vc startup call carrying the serialized settings
 * and the focus flag, and then renders the panel. GlobalString resolves the resource IDs used for
 * labels and messages.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.XSS;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace EvbeDex.HyperControls.HyperValidatedControls
{
    public abstract class ValidatedControlBase : Panel
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is the namespace prefix removed from page
        /// type names when page resource keys are built.
        /// </summary>
        public static string BaseNamespace = "SMWeb.";

        [Bindable(true)]
        [DefaultValue("")]
        [Category("Behavior")]
        public string ValidationGroup { get; set; }
        protected bool isFocused = false;
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue("")]
        public virtual bool ReadOnly
        {
            // Kept in ViewState, so a value set on one request is restored on postback; it reads
            // false until it is set.
            get { return (bool)(ViewState["__readOnly"] ?? false); }
            set { ViewState["__readOnly"] = value; }
        }
        protected bool _initialized = false;

        public virtual bool Validate(string validationGroup)
        {
            return true;
        }
        public bool Validate()
        {
            // An empty group matches every control in IsInValidationGroup.
            return Validate("");
        }

		[DefaultValue("")]
		[Bindable(true)]
		[Category("Behavior")]
		public string LabelText { get; set; }

		/// <summary>
		/// Setting the resource ID resolves LabelText at once, so a later LabelText assignment
		/// overrides it. An ID without @ or ~ is looked up through Page, which must be available at
		/// that moment.
		/// </summary>
		[DefaultValue("")]
		[Category("Behavior")]
		[Bindable(true)]
		public string LabelResourceID { get { return _LabelResourceID; } set { _LabelResourceID = value; LabelText = GlobalString(value); } }
		private string _LabelResourceID { get; set; }
        public bool RecentlyValidated = false;

        protected abstract void RegisterClientModules(ValidationSettings settings);
        public virtual string GetClientIDForFocus()
        {
            // With no children the result is an empty string; otherwise it is the first child's
            // client ID, whatever that child is.
            if (Controls.Count == 0)
            {
                return "";
            }
            else
            {
                return Controls[0].ClientID;
            }
        }

        public static void DoFocus(Control ctrl)
        {
            // Every call uses the same script key, so the page keeps one such focus script per
            // request.
            ScriptManager.RegisterStartupScript(ctrl.Page, ctrl.Page.GetType(), "focus", "$('#" + ctrl.ClientID + "').focus();\r\n", true);
        }

        public virtual void Focus()
        {
            // Only sets a flag; Render passes the flag as the second argument of the $vc startup
            // call.
            isFocused = true;
        }

        protected virtual void CreateControls()
        {
        }

        public bool IsInValidationGroup(string validationGroup)
        {
            // Example: ValidationGroup "Save, Apply" matches "Apply" after trimming. A control
            // with no groups matches only an empty request.
            if (validationGroup.IsNullOrEmpty())
            {
                return true;
            }
            if (ValidationGroup.IsNullOrEmpty())
            {
                return false;
            }
            string[] groups = ValidationGroup.SplitAndTrim(',');
            foreach (string g in groups)
            {
                if (g.EqualsInvariant(validationGroup))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            ValidationSettings settings = new ValidationSettings();
            settings.lt = LabelText;
                        
            if (ReadOnly == false)
            {
                // Only editable controls fill the settings and register scripts; read-only
                // controls register nothing but still render their markup.
                RegisterClientModules(settings);

                if (RecentlyValidated)
                {
                    ClientScriptProxy.Current.RegisterStartupScript(this.Page, Page.GetType(), "SelectTab", "Sys.Application.add_init(function() {if (self.valSwitchTab) self.valSwitchTab();});", true);
                    ClientScriptProxy.Current.RegisterStartupScript(this.Page, Page.GetType(), "ValidationSettingsPostback", "modules['isPostBack']=" + Page.IsPostBack.ToString().ToLower() + ";", true);
                }
                JavaScriptSerializer s = new JavaScriptSerializer();
                // Without a client ID, or without at least one module, no message or startup
                // script is registered for this control.
                if (settings.vcID.HasValue() && settings.VMs.Count > 0)
                {
                    foreach (string vm in settings.VMs)
                    {
                        // GlobalString strips one leading ~, so the global lookup receives
                        // ~Validation_ followed by the module name. The script key is the module
                        // name, so each text is registered once per page.
                        ClientScriptProxy.Current.RegisterStartupScript(this.Page, Page.GetType(), vm, "modules['" + vm + "_txt']='" + GlobalString("~~Validation_" + vm) + "';\r\n", true);
                    }

                    string json = s.Serialize(settings);
                    // The key is the control's ClientID, so each control gets its own startup
                    // call, run when the document is ready.
                    ClientScriptProxy.Current.RegisterStartupScript(this.Page, Page.GetType(), this.ClientID + "_startup", "$(function() {$vc(" + json + "," + isFocused.ToString().ToLower() + ");});\r\n", true);
                }
            }
            base.Render(writer);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // CreateControls runs after the base init and before _initialized is set, once per
            // control instance.
            CreateControls();
            _initialized = true;
        }

        protected string GlobalString(string id)
        {
            if (id.IsNullOrEmpty())
            {
                return "";
            }
            else if (id.StartsWithInvariant("@"))
            {
                return ResourceManager.GetGlobalResourceString(id);
            }
            else if (id.StartsWithInvariant("~"))
            {
                return ResourceManager.GetGlobalResourceString(id.Substring(1));
            }
            else
            {
                return GetPageResourceString(id);
            }
        }

        private string GetPageResourceString(string ID)
        {
            // The runtime page class derives from the code-behind class, so BaseType gives the
            // code-behind name. Example: code-behind SMWeb.Admin.Users with the ID Title gives the
            // key Admin.Users_Title.
            string pageName = Page.GetType().BaseType.ToString();
            if (pageName.StartsWith(BaseNamespace))
            {
                pageName = pageName.Substring(BaseNamespace.Length);
            }
            return ResourceManager.GetGlobalResourceString(string.Format("{0}_{1}", pageName, ID), string.Format("{0}_", pageName));
        }

        protected string VirtualAppPath
        {
            get
            {
                string path = string.Empty;
                // Example: an application path of "/app" becomes "/app/", and the root "/" stays
                // "/". Without a current request the result is empty.
                if( HttpContext.Current != null && HttpContext.Current.Request != null )                                                                                           
                {
                    string strAppPath = HttpContext.Current.Request.ApplicationPath;
                    if( strAppPath.StartsWith("/") == false )
                    {
                        strAppPath = "/" + strAppPath;
                    }
                    if (strAppPath.EndsWith("/") == false)
                    {
                        strAppPath = strAppPath + "/";
                    }
                    path = strAppPath;
                }
                return path;
            }
        }
    }
}
