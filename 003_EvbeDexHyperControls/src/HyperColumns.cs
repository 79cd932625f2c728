using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

namespace EvbeDex.HyperControls
{
	/// <summary>
	/// HGFlagsColumn adds New and Deleted buttons to a grid
	/// </summary>
	public class HGFlagsColumn
	{
		/// <summary>
		/// A Boolean field on the datasource indicating if this item is new.
		/// </summary>
		public string NewField = "";

		/// <summary>
		/// A Boolean field on the datasource indicating if this item is deleted
		/// </summary>
		public string DeletedField = "";

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="NewField"></param>
		public HGFlagsColumn(string NewField)
		{
			this.NewField = NewField;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="NewField"></param>
		/// <param name="DeletedField"></param>
		public HGFlagsColumn(string NewField, string DeletedField)
		{
			this.NewField = NewField;
			this.DeletedField = DeletedField;
		}

		/// <summary>
		/// Determines if the current item is new
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="gridname"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		public bool IsNew(object dataItem, string gridname, int rowNum)
		{
			// An empty field name means no row is ever new.
			if (String.IsNullOrEmpty(NewField))
				return false;
			// Unboxing cast: the property must hold a bool, and a null or any other type throws.
			return (bool)DataBinder.GetPropertyValue(dataItem, NewField);
		}

		/// <summary>
		/// Determines if the current item is deleted
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="gridname"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		public bool IsDeleted(object dataItem, string gridname, int rowNum)
		{
			if (String.IsNullOrEmpty(DeletedField))
				return false;
			return (bool)DataBinder.GetPropertyValue(dataItem, DeletedField);
		}
	}

	/// <summary>
	/// HGCheckBoxColumn adds an HTML Checkbox to the cells of the column
	/// </summary>
	public class HGCheckBoxColumn : HGDataColumn
	{
		/// <summary>
		/// Field from datasource representing the unique id for each row
		/// </summary>
		public string IDField = string.Empty;

		/// <summary>
		/// Constructor
		/// </summary>
		public HGCheckBoxColumn()
		{
			// Min and max are equal and locked, so the column is always 25 pixels.
			MinWidth = new Unit(25, UnitType.Pixel);
			MaxWidth = new Unit(25, UnitType.Pixel);
			LockedWidth = true;
			CssClass = "CheckBoxColumn";
		}

		/// <summary>
		/// Constructor, takes an IDField as parameter
		/// </summary>
		/// <param name="IDField"></param>
		public HGCheckBoxColumn(string IDField)
			: this()
		{
			this.IDField = IDField;
			this.HeaderText = "<input type=\"checkbox\" />";
		}

		/// <summary>
		/// Determines if a checkbox for the item from the given dataItem on the given row is selected or not. 
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		public bool IsSelected(object dataItem, int rowNum)
		{	
			// The ID must be built exactly as in RenderedString, or lookups in CheckedRows miss.
			var Id = rowNum.ToString();
			if (!String.IsNullOrEmpty(IDField))
				Id = DataBinder.GetPropertyValue(dataItem, IDField).ToString();
			return HGGrid.CheckedRows.Contains(Id);
		}

		/// <summary>
		/// Returns the ID of the item row being rendered. Useful when performing checkbox operations.
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="gridname"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		public string GetID(object dataItem, string gridname, int rowNum)
		{
			var Id = rowNum.ToString();
			if (!String.IsNullOrEmpty(IDField))
				Id = DataBinder.GetPropertyValue(dataItem, IDField).ToString();
			return Id;
		}

		/// <summary>
		/// A string representing the HTML of the checkbox for this cell.
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="gridname"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            // Without IDField the row number is the ID, so checks follow row position rather than
            // the data item.
            var Id = rowNum.ToString();
            if (!String.IsNullOrEmpty(IDField))
                Id = DataBinder.GetPropertyValue(dataItem, IDField).ToString();
            var checkedStr = string.Empty;
            // A row that was checked renders checked, except the grid's SelectedRow. That row only
            // sets SelectedIndex to this row number and stays unchecked. The null test on HGGrid
            // keeps unattached columns rendering.
            if (HGGrid != null && HGGrid.CheckedRows.Contains(Id))
            {
                if (HGGrid.SelectedRow == Id)
                    HGGrid.SelectedIndex = rowNum;
                else
                {
                    checkedStr = "checked='checked' ";
                    HGGrid.checkedItemsFromPostBack = true;
                }
            }
            try
            {
                // The ID is Base64-encoded from its UTF-8 bytes, then '=', '+' and '/' become '-',
                // '.' and '~', so any ID gives a usable id and name. For ID "42" in grid "g" the
                // name is "g_CB64_NDI-". Reading it back means undoing those three swaps before
                // decoding.
                return string.Format("<input type=\"checkbox\" id=\"{0}_CB64_{1}\" name=\"{0}_CB64_{1}\" {2}/>", gridname, System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Id)).Replace('=', '-').Replace('+', '.').Replace('/', '~'), checkedStr);
            }
            catch
            {
                // If encoding throws, the raw ID is used under the _CB_ marker, so posted names
                // can carry either marker.
                return string.Format("<input type=\"checkbox\" id=\"{0}_CB_{1}\" name=\"{0}_CB_{1}\" {2}/>", gridname, Id, checkedStr);
            }
        }
	}

	/// <summary>
	/// HGRowClassOverrideColumn defines a set of class names for standard and Alternating rows.  This overrides any ClassName defined for the grid..
	/// </summary>
	public class HGRowClassOverrideColumn
	{
		/// <summary>
		/// Can contain a set of values indicating the class name, delimited by a comma, or the name of a column containing class names.
		/// </summary>
		public string StandardField = "";

		/// <summary>
		/// Can contain a set of values indicating the class name, delimited by a comma, or the name of a column containing class names.
		/// </summary>
		public string AltField = "";

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="StandardField"></param>
		/// <param name="AltField"></param>
		public HGRowClassOverrideColumn(string StandardField, string AltField)
		{
			this.StandardField = StandardField;
			this.AltField = AltField;
		}

		/// <summary>
		/// Returns a class name
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="gridname"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		public string ClassName(object dataItem, string gridname, int rowNum)
		{
			// Odd row numbers take AltField, which defaults to "alt". Even ones take
			// StandardField, which defaults to no class. A set field is always read as a property
			// name on the item and is never split on commas.
			if (rowNum % 2 == 1)
				return string.IsNullOrEmpty(AltField) ? "alt" : DataBinder.GetPropertyValue(dataItem, AltField).ToString();
			else
				return string.IsNullOrEmpty(StandardField) ? "" : DataBinder.GetPropertyValue(dataItem, StandardField).ToString();
		}
	}

	/// <summary>
	/// HGLinkColumn creates a link around the col
	/// </summary>
	public class HGLinkColumn : HGDataColumn
	{
		/// <summary>
		/// Field on datasource that contains the url to link to
		/// </summary>
		public string NavigateUrlField = string.Empty;

		/// <summary>
		/// Format string for the link. 
		/// </summary>
		public string NavigateUrlFormatString = "{0}";

		/// <summary>
		/// Name of the frame to target, or '_blank' to open a new window or '_self' to open the link in the same frame or browser window where the click occurs
		/// </summary>
		public string NavigateTarget = string.Empty;

		/// <summary>
		/// Class to set link to
		/// </summary>
		public string LinkClass = "";

		/// <summary>
		/// Empty constructor
		/// </summary>
		public HGLinkColumn()
			: base()
		{
		}

		/// <summary>
		/// Constructer with parameters
		/// </summary>
		/// <param name="dataField"></param>
		/// <param name="headerText"></param>
		/// <param name="navigateUrlField"></param>
		/// <param name="navigateUrlFormatString"></param>
		public HGLinkColumn(string dataField, string headerText, string navigateUrlField, string navigateUrlFormatString)
			: this()
		{
			this.DataField = dataField;
			this.HeaderText = headerText;

			this.NavigateUrlField = navigateUrlField;
			this.NavigateUrlFormatString = navigateUrlFormatString;
		}

		/// <summary>
		/// RenderedString
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="gridname"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		public override string RenderedString(object dataItem, string gridname, int rowNum)
		{
			string navigateUrl = string.Empty;

			if (string.IsNullOrEmpty(NavigateUrlField))
				return base.RenderedString(dataItem, gridname, rowNum);

			// NavigateUrlField is a comma list of property names, filled in order into the
			// format's placeholders. Fields "Id,Kind" with "edit.aspx?id={0}&k={1}" and values 7
			// and "a" give "edit.aspx?id=7&k=a". Names are not trimmed, so list them without
			// spaces.
			string[] navigateUrlFields = NavigateUrlField.Split(',');
			List<object> parameters = new List<object>();

			foreach (string s in navigateUrlFields)
				parameters.Add(DataBinder.GetPropertyValue(dataItem, s));


			navigateUrl = string.Format(NavigateUrlFormatString, parameters.ToArray());

			// A format that yields an empty URL renders the plain cell text with no link.
			if (string.IsNullOrEmpty(navigateUrl))
				return base.RenderedString(dataItem, gridname, rowNum);

			string Target = "";

			if (!string.IsNullOrEmpty(NavigateTarget))
			{
				// A bare "#" link always targets _self, whatever NavigateTarget says.
				if (navigateUrl.Trim().Equals("#"))
					Target = " target=\"_self\"";
				else
					Target = " target=\"" + NavigateTarget + "\"";
			}

			string linkClass = string.Empty;
			if (LinkClass.HasValue())
				linkClass = " class=\"" + LinkClass + "\"";

			// Placeholder 3 puts the class after the target attribute. Placeholder 2 is the cell
			// text from the base column.
			return string.Format("<a href=\"{0}\"{1}{3}>{2}</a>", CleanUrl(navigateUrl), Target, base.RenderedString(dataItem, gridname, rowNum), linkClass);
		}
	}

	/// <summary>
	/// HGNumberColumn is just a special HGDataColumn. The reason for having a derived class instead of just setting the required defaults is that
	/// we want to support the old conventions as well as new, so no point in duplicating code in those cases.
	/// </summary>
	public class HGNumberColumn : HGDataColumn
	{
		/// <summary>
		/// True if the DashString should be used when the value is zero.
		/// </summary>
		public bool DashOnZero = true;

		/// <summary>
		/// Determines of the cell containing this number should be rendered. 
		/// </summary>
		public string ShouldRenderField = "";

		/// <summary>
		/// Used to render the page to the desired standards.
		/// </summary>
		public HGNumberColumn()
			: base()
		{
			// N0 adds group separators and no decimals: 1234.6 shows as "1,235" under an en-US
			// culture.
			DataFormatString = "{0:N0}";
			HorizontalAlign = HorizontalAlign.Center;
			DashOnZero = true;
			DashOnEmpty = true;
			NoWrap = true;
		}

		/// <summary>
		/// Used to render the page to the desired standards.
		/// </summary>
		public HGNumberColumn(string DataField, string HeaderText)
			: this()
		{
			this.DataField = DataField;
			this.HeaderText = HeaderText;
		}

		/// <summary>
		/// Used to render the page to the desired standards.
		/// </summary>
		public HGNumberColumn(string DataField, string HeaderText, string DataFormatString)
			: this()
		{
			this.DataField = DataField;
			this.HeaderText = HeaderText;
			this.DataFormatString = DataFormatString;
		}

		/// <summary>
		/// Returns the string representation of the number cell.
		/// </summary>
		/// <param name="dataItem"></param>
		/// <param name="gridname"></param>
		/// <param name="rowNum"></param>
		/// <returns></returns>
		public override string RenderedString(object dataItem, string gridname, int rowNum)
		{
			object o = DataBinder.GetPropertyValue(dataItem, DataField);

			// Formatted before any check, so ret is also what the "0" test below sees.
			string ret = string.Format(DataFormatString, o);

			// Convert.ToBoolean turns a null value into false, so a missing flag hides the number.
			bool shouldRender = ShouldRenderField.HasValue() ? Convert.ToBoolean(DataBinder.GetPropertyValue(dataItem, ShouldRenderField)) : true; 
			
			if (!shouldRender)
			{
				// Hidden cells show DashString, or nothing when DashOnEmpty is off.
				if (!DashOnEmpty)
					return "";
				return DashString;
			}

			if (DashOnZero)
			{
				bool isZero = false;
				// A null value counts as zero and becomes a dash.
				if (o == null)
					isZero = true;
				if (o is int)
					isZero = (int)o == 0;
				else if (o is double || o is float)
					isZero = Convert.ToDouble(o) == 0;
				else if (o is decimal)
					isZero = (decimal)o == 0;
				else if (o is long)
					isZero = (long)o == 0;
				else if (o is ulong || o is uint || o is ushort)
					isZero = Convert.ToUInt64(o) == 0;
				else if (o is short)
					isZero = (short)o == 0;
				else if (o is byte)
					isZero = (byte)o == 0;

				// This catches values that only look like zero once formatted, and types not
				// listed above. For example, 0.4 with {0:N0} formats as "0" and also becomes a
				// dash.
				if (ret == "0")
					isZero = true;

				if (isZero)
					ret = DashString;
			}

			return ret;
		}
	}

}
