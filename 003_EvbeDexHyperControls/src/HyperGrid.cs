using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// A table of a data source's items, a row per item and a cell per visible HGDataColumn.
	/// The checked rows of its checkbox column are read back on postback.
	/// </summary>
	[ToolboxData("<{0}:HyperGrid runat=server></{0}:HyperGrid>")]
	public class HyperGrid : Control
	{
		private List<object> _items;

		/// <summary>
		/// The columns, in the order they are shown
		/// </summary>
		public List<HGDataColumn> Columns = new List<HGDataColumn>();

		/// <summary>
		/// Marks rows as new or deleted, when set
		/// </summary>
		public HGFlagsColumn FlagsColumn;

		/// <summary>
		/// Gives each row its class, when set; otherwise odd rows get "alt"
		/// </summary>
		public HGRowClassOverrideColumn RowClassOverrideColumn;

		/// <summary>
		/// The items to show: any IEnumerable
		/// </summary>
		public object DataSource { get; set; }

		public string CssClass { get; set; }

		/// <summary>
		/// The ids of the checked rows, as HGCheckBoxColumn renders them
		/// </summary>
		public List<string> CheckedRows = new List<string>();

		/// <summary>
		/// The id of the selected row, which renders unchecked and sets SelectedIndex
		/// </summary>
		public string SelectedRow { get; set; }

		/// <summary>
		/// The row number of SelectedRow once rendered, or -1
		/// </summary>
		public int SelectedIndex = -1;

		/// <summary>
		/// Set when a row renders checked from the posted checkboxes
		/// </summary>
		public bool checkedItemsFromPostBack;

		/// <summary>
		/// The number of rows rendered
		/// </summary>
		public int RowCount { get; private set; }

		public HyperGrid()
		{
			CssClass = "HyperGrid";
		}

		/// <summary>
		/// Reads the data source into the grid's rows.
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();
			_items = new List<object>();
			if (DataSource is IEnumerable)
			{
				foreach (object item in (IEnumerable)DataSource)
					_items.Add(item);
			}
		}

		/// <summary>
		/// Makes the grid bind its data source again before it renders on this request.
		/// </summary>
		public void SetChanged()
		{
			_items = null;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Page.IsPostBack)
				ReadCheckedRows();
		}

		/// <summary>
		/// Adds the ids of the posted checkboxes ("ClientID_CB64_" with the id's Base64, or
		/// "ClientID_CB_" with the id) to CheckedRows.
		/// </summary>
		private void ReadCheckedRows()
		{
			foreach (string key in Page.Request.Form.AllKeys)
			{
				if (key == null)
					continue;
				string id = null;
				if (key.StartsWith(ClientID + "_CB64_"))
					id = Encoding.UTF8.GetString(Convert.FromBase64String(key.Substring(ClientID.Length + 6).Replace('-', '=').Replace('.', '+').Replace('~', '/')));
				else if (key.StartsWith(ClientID + "_CB_"))
					id = key.Substring(ClientID.Length + 4);
				if (id != null && !CheckedRows.Contains(id))
					CheckedRows.Add(id);
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (_items == null)
				DataBind();
		}

		protected override void Render(HtmlTextWriter writer)
		{
			foreach (HGDataColumn column in Columns)
				column.HGGrid = this;
			List<object> items = _items ?? new List<object>();
			RowCount = items.Count;
			var script = new StringBuilder();

			writer.WriteLine("\r\n<!-- HyperGrid -->");
			writer.WriteLine("<table class='{1}' id='{0}' cellspacing='0'>", ClientID, CssClass);
			writer.Indent++;
			writer.Write("<thead><tr>");
			foreach (HGDataColumn column in Columns)
			{
				if (column.Visible)
					writer.Write("<th class='{1}'>{0}</th>", column.HeaderText, column.CssClass);
				script.Append(column.RenderedJavascriptPre(ClientID));
			}
			writer.WriteLine("</tr></thead>");
			writer.WriteLine("<tbody>");
			for (int rowNum = 0; rowNum < items.Count; rowNum++)
			{
				object item = items[rowNum];
				string rowClass = RowClassOverrideColumn != null ? RowClassOverrideColumn.ClassName(item, ClientID, rowNum) : (rowNum % 2 == 1 ? "alt" : "");
				if (FlagsColumn != null && FlagsColumn.IsNew(item, ClientID, rowNum))
					rowClass += " new";
				if (FlagsColumn != null && FlagsColumn.IsDeleted(item, ClientID, rowNum))
					rowClass += " deleted";
				writer.Write("<tr class='{0}'>", rowClass.Trim());
				foreach (HGDataColumn column in Columns)
				{
					if (column.Visible)
					{
						string style = (column.HorizontalAlign != HorizontalAlign.NotSet ? "text-align:" + column.HorizontalAlign.ToString().ToLowerInvariant() + ";" : "")
							+ (column.NoWrap ? "white-space:nowrap;" : "");
						writer.Write("<td class='{0}'{1}>{2}</td>", column.CssClass, style.HasValue() ? " style='" + style + "'" : "", column.RenderedString(item, ClientID, rowNum));
					}
					script.Append(column.RenderedJavascript(item, ClientID, rowNum));
				}
				writer.WriteLine("</tr>");
			}
			writer.WriteLine("</tbody>");
			writer.Indent--;
			writer.WriteLine("</table>");

			foreach (HGDataColumn column in Columns)
				script.Append(column.RenderedJavascriptPost(ClientID));
			if (script.Length > 0)
				ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), ClientID, script.ToString(), true);
		}
	}
}
