/*
 * Declares the column kinds a grid can use, the event data for menu clicks, and delegate shapes
 * for paged data loading, grid construction, UID range lookup and stylesheet registration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
	#region Column types

	public enum SuperHyperColumnType
	{
		Text,
		Number,
		Date,
		DateTime,
		Money,
		Script,
		Image,
		ImageText,
		Custom,
		ValueImage,
		ValueImageText,
		ActionHover,
		UpDownArrows,
		Time,
		CheckBox
	}
	#endregion

	#region MenuClickedEventArgs

	public partial class MenuClickedEventArgs : EventArgs
	{
		/// <summary>
		/// ClientID and CmdArg are readonly, so handlers see the values exactly as the constructor
		/// received them.
		/// </summary>
		public readonly string ClientID;
		public readonly string CmdArg;

		public MenuClickedEventArgs(string ClientID, string CmdArg)
		{
			this.ClientID = ClientID;
			this.CmdArg = CmdArg;
		}
	}
	#endregion

	#region GetDataDelegate

	/// <summary>
	/// Returns one page of rows from startRow to endRow for a session key, and reports the total
	/// virtual row count and the last UID through out parameters.
	/// </summary>
	public delegate object GetDataDelegate(out int virtualCount, out uint lastUid, string sessionKey, int startRow, int endRow);
	#endregion

	#region GetGridDelegate

	public delegate HyperGrid GetGridDelegate(HyperGrid HG, bool IsCallback, string sessionKey);
	#endregion

	#region GetUidsDelegate

	public delegate List<string> GetUidsDelegate(string start, string end, bool all);
	#endregion

	#region RegisterCSSFilesDelegate

	public delegate void RegisterCSSFilesDelegate(Page page, string fileName);
	#endregion
}
