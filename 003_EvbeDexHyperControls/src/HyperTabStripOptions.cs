/*
 * Carries tab strip settings to the browser as a JSON-serializable object: the multipage ClientID
 * plus maps for functions, page views and client callbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	#region HyperTabStripOptions

	public class HyperTabStripOptions
	{
		public String MultiPageClientID;

		/// <summary>
		/// Excluded from JSON because its value is already serialized inside ClientCallbacks under
		/// onTabChanged. Reading it returns null when no callback was set.
		/// </summary>
		[System.Web.Script.Serialization.ScriptIgnore()]
		public string TabChanged
		{
			get { return ClientCallbacks.ContainsKey("onTabChanged")?ClientCallbacks["onTabChanged"]:null; }
			set { ClientCallbacks["onTabChanged"] = value;  }
		}

		public System.Collections.Generic.Dictionary<string, string> FunctionMap = new System.Collections.Generic.Dictionary<string, string> ();
		public System.Collections.Generic.Dictionary<string, string> PageViewMap = new System.Collections.Generic.Dictionary<string, string>();
		public System.Collections.Generic.Dictionary<string, string> ClientCallbacks = new System.Collections.Generic.Dictionary<string, string>();

	}
	#endregion
}
