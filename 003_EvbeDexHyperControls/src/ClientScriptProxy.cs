using System;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Registers scripts through the page's ScriptManager when it has one, so they also reach
    /// partial (UpdatePanel) postbacks, and through Page.ClientScript otherwise.
    /// </summary>
    public class ClientScriptProxy
    {
        private static readonly ClientScriptProxy _current = new ClientScriptProxy();

        public static ClientScriptProxy Current
        {
            get { return _current; }
        }

        public void RegisterStartupScript(Control control, Type type, string key, string script, bool addScriptTags)
        {
            Page page = control as Page ?? control.Page;
            if (ScriptManager.GetCurrent(page) != null)
                ScriptManager.RegisterStartupScript(control, type, key, script, addScriptTags);
            else
                page.ClientScript.RegisterStartupScript(type, key, script, addScriptTags);
        }
    }
}
