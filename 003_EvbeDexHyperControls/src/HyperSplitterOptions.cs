/*
 * Serializable settings for a splitter: an orientation flag that starts horizontal, and a list of
 * pane options that starts empty.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.Design;
using System.Security.Permissions;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using EvbeDex.Common;
namespace EvbeDex.HyperControls
{
	[Serializable]
	public class HyperSplitterOptions
	{
		public bool IsHorizontal = true;
		public List<HyperPaneOptions> Panes = new List<HyperPaneOptions>();
	}
}
