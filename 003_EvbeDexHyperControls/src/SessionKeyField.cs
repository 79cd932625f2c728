/*
 * Gives each instance a fresh GUID as its hidden value during initialization, written as 32 hex
 * digits with no hyphens.
 */
using EvbeDex.Common;
using System;
using System.Web.SessionState;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    public class SessionKeyField : HiddenField
    {
        protected override void OnInit(EventArgs e)
        {
            this.Value = Guid.NewGuid().ToString("n");
            base.OnInit(e);
        }
    }
}
