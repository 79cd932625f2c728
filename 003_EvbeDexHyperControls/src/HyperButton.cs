/*
 * Renders a server control as a single anchor tag whose text comes from a global resource or from
 * Text, and whose click navigates, runs caller-supplied script, or posts back to the server. All
 * settable properties are stored in ViewState, so they survive postbacks. Render writes the
 * opening tag built by the overridable GetBeginAnchorTag. When that tag carries a postback
 * reference, ASP.NET routes the postback to RaisePostBackEvent, which fires Click with the
 * argument wrapped in HyperButtonEventArgs.
 */
using System;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI;
using EvbeDex.Common;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
	public class HyperButton : WebControl, IPostBackEventHandler
	{
		/// <remarks>
		/// This exists because getting Assembly.GetExecutingAssembly().GetName().Name
		/// isn't good enough for "HyperControls", since we embed into an assembly
		/// of a different name, "EvbeDex.HyperControls". Always a good idea to update
		/// this if the working assembly changes in any significant way (property changes,
		/// function removal, etc.).
		/// </remarks>
		public static string BaseNamespace = "";
		
		/// <summary>
		/// This property was changed to "ResourceIDGlobal" because "ResourceID" is a reserved property for use by localization/globalization 
		/// </summary>
		[DefaultValue(""), Category("Appearance"), Bindable(true)]
		public string ResourceIDGlobal
		{
			// The cast yields null when the key was never set, because ViewState holds no default
			// for it.
			get{ return (string)ViewState["ResourceIDGlobal"];}
			set{ ViewState["ResourceIDGlobal"] = value; }
		}

		[Bindable(true), Category("Appearance"), DefaultValue("")] 
		public string Text
		{
			get{ return (string)ViewState["Text"];}
			set{ ViewState["Text"]=value; }
		}

		[Bindable(true), Category("Behavior"), DefaultValue("")] 
		public string NavigateTarget
		{
			get{ return (string)ViewState["NavigateTarget"];}
			set{ ViewState["NavigateTarget"]=value; }
		}

		[Bindable(true), Category("Behavior"), DefaultValue("")] 
		public string NavigateURL
		{
			get{ return (string)ViewState["NavigateURL"];}
			set{ ViewState["NavigateURL"]=value; }
		}

		[Bindable(true), Category("Behavior"), DefaultValue("")] 
		public string ClientSideScriptOnClick
		{
			get{ return (string)ViewState["ClientSideScriptOnClick"];}
			set{ ViewState["ClientSideScriptOnClick"]=value; }
		}

		[Bindable(true), Category("Appearance"), DefaultValue("")] 
		public string JavascriptBeforePostback
		{
			get{ return (string)ViewState["JavascriptBeforePostback"];}
			set{ ViewState["JavascriptBeforePostback"]=value; }
		}

		public HyperButton()
		{
			// Every new button starts with this class, and setting CssClass after construction
			// replaces it.
			CssClass = "inline-button";
		}

		protected override void Render(HtmlTextWriter output)
		{
			// A non-empty ResourceIDGlobal wins over Text. For example, ResourceIDGlobal "@Save"
			// renders the global resource string for that key and ignores Text.
			string txt = (ResourceIDGlobal.IsNullOrEmpty()) ? Text : ResourceManager.GetGlobalResourceString(ResourceIDGlobal);

			output.Write(GetBeginAnchorTag(this.TabIndex));
			output.Write(txt);
			output.Write(@"</a>");
		}

		protected virtual string GetBeginAnchorTag(int tabindex)
		{
			// Three branches are tried in order: a navigate URL, then client script, then a server
			// postback. The first that applies decides the whole tag.
			if (NavigateURL.HasValue())
			{
				string TargetAtt = "";
				// With no target, the click script assigns to the current window's location. Any
				// target switches it to the parent's location.
				string SelfTargetStr = "window.location.href";

				if (NavigateTarget.HasValue())
				{
					TargetAtt = $" target=\"{XSSHelper.SanitizeForAttribute(NavigateTarget)}\"";
					SelfTargetStr = "parent.location.href";
				}

				string sanitizedAttributeNavigateUrl = XSSHelper.SanitizeForAttribute(NavigateURL);
				// The script strings stand inside the onclick attribute, so they are encoded for both.
				string sanitizedScriptNavigateUrl = XSSHelper.SanitizeForAttribute(XSSHelper.SanitizeForScript(NavigateURL));

				// The default format opens a window named by the target. Placeholder {2} is the
				// attribute-encoded href, {4} the script-encoded target, {5} the location
				// expression and {6} the script-encoded URL.
				string format = "<a id=\"{0}\" class=\"{1}\" href=\"{2}\"{3} onclick=\"window.open('{6}','{4}',''); return false;\" tabindex='{7}'>";

				// An empty target assigns window.location.href, and "_parent" assigns
				// parent.location.href. "_popup600" opens a 600 by 400 window, and any other
				// target such as "_blank" keeps the window.open default.
				if (NavigateTarget == "_parent" || TargetAtt.IsNullOrEmpty())
					format = "<a id=\"{0}\" class=\"{1}\" href=\"{2}\"{3} onclick=\"{5} = '{6}'; return false;\" tabindex='{7}'>";
				else if (NavigateTarget == "_popup600")
					format = "<a id=\"{0}\" class=\"{1}\" href=\"{2}\"{3} onclick=\"window.open('{6}','{4}','width=600,height=400'); return false;\" tabindex='{7}'>";

				return string.Format(format, ClientID, CssClass, sanitizedAttributeNavigateUrl, TargetAtt, XSSHelper.SanitizeForAttribute(XSSHelper.SanitizeForScript(NavigateTarget)), SelfTargetStr, sanitizedScriptNavigateUrl, tabindex);
			}
			else if (!string.IsNullOrEmpty(ClientSideScriptOnClick))
			{
				// The script goes into onclick unchanged and is followed by return false, so the #
				// href is never followed.
				return string.Format("<a id=\"{2}\" class=\"{3}\" target=\"_self\" href=\"#\" tabindex='{1}' onclick=\"{0}; return false;\">", ClientSideScriptOnClick, tabindex, ClientID, CssClass);
			}

			// The postback reference is the page's postback call with an empty argument. A click
			// therefore runs JavascriptBeforePostback first and then posts back to
			// RaisePostBackEvent.
			return string.Format(@"<a id=""{3}"" class=""{4}"" target=""_self"" href=""#"" tabindex='{1}' onclick=""{2} {0}; return false;"">", Page.ClientScript.GetPostBackEventReference(this, ""), tabindex, JavascriptBeforePostback, ClientID, CssClass);
		}

		/// <summary>
		/// IPostBackEventHandler
		/// </summary>
		/// <param name="eventArgument"></param>
		public void RaisePostBackEvent(string eventArgument)
		{
			// With no subscribers, the postback is silently dropped.
			if (Click != null)
			{
				Click(this, new HyperButtonEventArgs(eventArgument));
			}
		}

		public event EventHandler Click;

		protected virtual void OnClick(HyperButtonEventArgs e)
		{
			if (Click != null)
			{
				Click(this, e);
			}
		}
	}

	#region HyperButtonEventArgs

	/// <summary>
	/// Used for HyperButton PostBack events
	/// </summary>
	public class HyperButtonEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the postback argument. Click handlers receive it typed as EventArgs, so they cast
		/// to this type to read it.
		/// </summary>
		public string Argument = string.Empty;

		public HyperButtonEventArgs(string Arg)
		{
			Argument = Arg;
		}
	}
	#endregion
}
