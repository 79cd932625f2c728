/*
 * Extends a text box into an autocomplete field run by a client-side hyperComplete plugin that
 * queries a script web service. During PreRender the control adds the service path to the page's
 * ScriptManager and registers its stylesheet. During Render it registers a startup script that
 * passes the JSON-serialized service name and key, plus a client callback, to the plugin. The
 * browser's own autocomplete is switched off by attribute.
 */
using System;
using System.Drawing;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
    [
    PersistChildren(false),
    ParseChildren(true),
    ToolboxBitmap(typeof(System.Web.UI.WebControls.Image)),
    ToolboxData("<{0}:HyperComplete runat=server></{0}:HyperComplete>")]
    public class HyperComplete : TextBox
    {
        public static string WebServiceDefault = "SMWeb.Services.svcHyperComplete.GetData";
        public static string WebServicePath = "~/Services/svcHyperComplete.asmx";

        [DoNotObfuscateType()]
        public class HCOptions
        {
            public string WebService;
            public string WebServiceKey;

            public HCOptions(string WebService,string WebServiceKey)
            {
                this.WebService = WebService;
                this.WebServiceKey = WebServiceKey;
            }
        }

        public string WebServiceKey { get; set; }
        public string WebService { get; set; }
        public string OnClientAutoCompleted { get; set; }

        public HyperComplete()
            : base()
        {
            WebService = WebServiceDefault;
            WebServiceKey = "EmailAddresses";
            // The literal text undefined is written straight into the script, so by default the
            // plugin gets no completion callback. Any value set here must be valid script, such as
            // a function name.
            OnClientAutoCompleted = "undefined";
            this.Attributes["autocomplete"] = "off";
        }

        private string OptionsString
        {
            get
            {
                var jsonSerializer = new JavaScriptSerializer();

                return jsonSerializer.Serialize(new HCOptions(WebService, WebServiceKey));
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            RegisterWebService();
            HyperController.RegisterCSSFile(this.Page, "HyperComplete");
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Rendering throws as soon as the key is null or empty, before any script is
            // registered.
            if (WebServiceKey.IsNullOrEmpty())
                throw new Exception("Set the WebServiceKey");

            // The script key is the ClientID, so each instance registers once. With ClientID txtTo
            // and the defaults, the script reads
            // $('#txtTo').hyperComplete({"WebService":"SMWeb.Services.svcHyperComplete.GetData","WebServiceKey":"EmailAddresses"},
            // undefined);
            ClientScriptProxy.Current.RegisterStartupScript(this, this.GetType(), this.ClientID, String.Format("$(function() {{ $('#{0}').hyperComplete({1}, {2}); }});\r\n", this.ClientID, OptionsString, OnClientAutoCompleted), true);

            base.Render(writer);
        }

        private void RegisterWebService()
        {
            // Requires a ScriptManager on the page. Without one, GetCurrent returns null and the
            // Add call throws.
            ScriptManager sManager = ScriptManager.GetCurrent(Page);
            sManager.Services.Add(new ServiceReference(WebServicePath));
        }

        
    }
}
