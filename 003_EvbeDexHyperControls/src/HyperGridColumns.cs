/*
 * Defines grid column types whose cells are produced as HTML strings by RenderedString, called per
 * data item with the grid name and row number. Values are read from each item through DataBinder
 * by the field names the columns hold. The status column shows a localized active or inactive
 * label, and the image column shows an image, icon sprite or linked image. The money column is a
 * number column preset with currency formatting, and the sort column shows postback arrows that
 * move a row up or down.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.Common;
using EvbeDex.Common.XSS;

namespace EvbeDex.HyperControls
{
	#region HGTextStatusColumn

	/// <summary>
	/// HGTextStatusColumn
	/// </summary>
	public class HGTextStatusColumn : HGDataColumn
	{
		/// CONSTURCTOR
		public HGTextStatusColumn(string TextUrlField)
		{
			// The header and the labels are resource keys resolved through ResourceManager, so
			// callers can change ActiveGlobal or InactiveGlobal to other keys.
			HeaderText = ResourceManager.GetGlobalResourceString("@Status");
			HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
			
			//The URL of the status - defaults to boolean of active
			this.TextUrlField = TextUrlField;

			//These are to default to certain values
			ActiveGlobal =  "@Active";
			InactiveGlobal = "@Inactive";   

			ActiveCSS = "ActiveText";
			InactiveCSS = "InactiveText";
		}

		/// <summary>
		/// Sets the Active Field of either GLOBAL or CSS it can be either or both
		/// </summary>
		public string ActiveGlobal { get; set; }
		public string InactiveGlobal { get; set; }
		public string ActiveCSS { get; set; }
		public string InactiveCSS { get; set; }

		public string TextUrlField = string.Empty;
		public string ImageUrlField = string.Empty;
		public string ImageUrlFormatString = string.Empty;
		public string ImageLinkUrlField = string.Empty;
		public string ImageAlign = "absmiddle";

		public bool ImageLinkOnMouseDown = false;
		public string SizeStr = @"height:16px;width:16px";
		public bool _fixedSize = false;
		public bool UseSprite = true;

		public void SetSize(string css)
		{
			_fixedSize = true;
			SizeStr = css;
		}

		/// <summary>
		/// RenderedString
		/// </summary>
		/// <param name="dataItem"></param>
		/// <returns></returns>
		public override string RenderedString(object dataItem, string gridname, int rowNum)
		{
			string alt = string.Empty;
			string sImgUrl = string.Empty;
			bool? bolState = false;

			if (!string.IsNullOrEmpty(DataField))
			{
				alt = @" alt=""" + DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString).Replace("\"","\"\"") + '"';
			}

			//Get the boolen field status from the DataItem
			if (!string.IsNullOrEmpty(TextUrlField))
			{
				// Only a boolean true counts as active. A null, a false or a value of any other
				// type makes the as-cast give null or false, which renders the inactive label.
				bolState = DataBinder.GetPropertyValue(dataItem, TextUrlField) as bool?;
			}
			
			//Get the formatted string
			return (bolState != null && (bool)bolState) ? "<span class='" + ActiveCSS + "'>" + ResourceManager.GetGlobalResourceString(ActiveGlobal)+ "</span>" : "<span class='" + InactiveCSS + "'>" + ResourceManager.GetGlobalResourceString(InactiveGlobal)+ "</span>";
		}
	}
	#endregion

	#region HGImageColumn

	/// <summary>
	/// HGImageColumn
	/// </summary>
	public class HGImageColumn : HGDataColumn
	{
		/// CONSTURCTOR
		public HGImageColumn()
		{
			// The fixed 22-unit width with LockedWidth keeps the column sized for a single icon.
			MinWidth = new Unit(22);
			MaxWidth = new Unit(22);
			LockedWidth = true;
			HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
		}

		/// CONSTURCTOR
		public HGImageColumn(string ImageUrlField, string ImageUrlFormatString)
		{
			MinWidth = new Unit(22);
			MaxWidth = new Unit(22);
			LockedWidth = true;
			HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;

			this.ImageUrlField = ImageUrlField;
			this.ImageUrlFormatString = ImageUrlFormatString;
		}

		public string ImageUrlField = string.Empty;
		public string ImageUrlFormatString = string.Empty;
		public string ImageLinkUrlField = string.Empty;
		public string ImageAlign = "absmiddle";

		public bool ImageLinkOnMouseDown = false;
		public string SizeStr = @"height:16px;width:16px";
		public bool _fixedSize = false;
		public bool UseSprite = true;

		public void SetSize(string css)
		{
			_fixedSize = true;
			SizeStr = css;
		}

		/// <summary>
		/// RenderedString
		/// </summary>
		/// <param name="dataItem"></param>
		/// <returns></returns>
		public override string RenderedString(object dataItem, string gridname, int rowNum)
		{
			string alt = string.Empty;
			string sImgUrl = string.Empty;

			if (!string.IsNullOrEmpty(DataField))
			{
				// The alt text is the DataField value formatted by DataFormatString and then
				// attribute-encoded.
				alt = @" alt=""" + HttpUtility.HtmlAttributeEncode(DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString)) + '"';
			}

			if (!string.IsNullOrEmpty(ImageUrlField))
			{
				sImgUrl = DataBinder.GetPropertyValue(dataItem, ImageUrlField) as string;
			}

			// When an image field is named but gives no string for this item, the cell is empty
			// instead of showing an image with no source.
			if (string.IsNullOrEmpty(sImgUrl) && !string.IsNullOrEmpty(ImageUrlField))
				return "";

			// The field value fills {0} of the format. For example, format "~/images/{0}.gif" with
			// value "edit_user" gives "~/images/edit_user.gif". With no image field, {0} is filled
			// with an empty string.
			sImgUrl = string.Format(ImageUrlFormatString, sImgUrl);
			string returnStr = string.Format(@"<img{0} src=""{1}"" align=""{2}"" {3}/>", alt, CleanUrl(sImgUrl), ImageAlign, _fixedSize ? "style=\"" + SizeStr + "\"" : "");

			// Add sprites!
			if (UseSprite)
			{
				// Sprite mode replaces the img tag with a span whose class comes from the URL.
				// "~/images/edit_user.gif" is lowercased, cut at ".gif", cut after the last slash
				// to "edit_user", and its underscores become dashes, giving class "icon
				// icon-edit-user".
				string spriteName = sImgUrl.ToLowerInvariant();
				int locInd = spriteName.IndexOfInvariant(".gif");
				if(locInd != -1 )
					spriteName = spriteName.Substring(0, locInd);

				locInd = spriteName.LastIndexOf("/");
				if (locInd != -1)
					spriteName = spriteName.Substring(locInd + 1);

				returnStr = string.Format(@"<span class='icon icon-{0}'></span>", spriteName.Replace("_", "-"));
			}

			if (ImageLinkUrlField.HasValue())
			{
				string sImgLinkUrl = DataBinder.GetPropertyValue(dataItem, ImageLinkUrlField) as string;
				if (sImgLinkUrl.HasValue())
				{
					// Links starting with javascript: go into an onmousedown or onclick attribute,
					// chosen by ImageLinkOnMouseDown, with href #. Every other link becomes the
					// href itself.
					if (sImgLinkUrl.StartsWithInvariant("javascript:"))
					{
					    if (ImageLinkOnMouseDown)
					    {
					        return string.Format("<a href=\"#\" onmousedown=\"{1}\">{0}</a>", returnStr, HttpUtility.HtmlAttributeEncode(sImgLinkUrl));
                        }
					    return string.Format("<a href=\"#\" onclick=\"{1}\">{0}</a>", returnStr, HttpUtility.HtmlAttributeEncode(sImgLinkUrl));
					}

					return string.Format("<a href=\"{1}\">{0}</a>", returnStr, XSSHelper.SanitizeForAttribute(sImgLinkUrl));
				}
			}

			return returnStr;
		}
	}
	#endregion

	#region HGMoneyColumn

	/// <summary>
	/// HGMoneyColumn
	/// </summary>
	public class HGMoneyColumn : HGNumberColumn
	{
		/// CONSTURCTOR
		public HGMoneyColumn(string DataField, string HeaderText) : base(DataField, HeaderText)
		{            
			//Add the format string
			DataFormatString = "{0:$###,###,###,##0.00;($###,###,###,##0.00);$0.00}";
			// The format string above has three sections. 1234.5 shows as $1,234.50, -1234.5 as
			// ($1,234.50), and zero as $0.00. The dash flags set below are read by the inherited
			// number column.
			CssClass = "ar";
			HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;
			DashOnEmpty = true;
			DashOnZero = true;
			NoWrap = true;
		}
	}
	#endregion

	#region HGSortColumn

	/// <summary>
	/// HGSortColumn
	/// </summary>
	public class HGSortColumn : HGDataColumn
	{
		//CONSTURCTOR
		public HGSortColumn()
			: base()
		{ }

		//CONSTRUCTOR
		public HGSortColumn(string DataField, string HeaderText)
			: this()
		{
			this.DataField = DataField;
			this.HeaderText = HeaderText;
		}

		/// <summary>
		/// UpImageUrl
		/// </summary>
		public string UpImageUrl { get; set; }

		/// <summary>
		/// DownImageUrl
		/// </summary>
		public string DownImageUrl { get; set; }

		/// <summary>
		/// TargetClientID
		/// </summary>
		public string TargetClientID { get; set; }

		/// <summary>
		/// RenderedString
		/// </summary>
		/// <param name="dataItem"></param>
		/// <returns></returns>
		public override string RenderedString(object dataItem, string gridname, int rowNum)
		{
			string dataval = string.Empty;
			if (!string.IsNullOrEmpty(DataField))
			{
				// dataval is the only row identifier carried in the postback argument.
				dataval = DataBinder.GetPropertyValue(dataItem, DataField, DataFormatString);
			}
			Image moveUp = new Image();
			moveUp.ID = "moveup_" + rowNum;
			moveUp.ImageUrl = UpImageUrl;
			moveUp.AlternateText = ResourceManager.GetGlobalResourceString("@Up");
			moveUp.ImageAlign = ImageAlign.AbsMiddle;
			moveUp.BorderStyle = BorderStyle.None;
			string targetClientIdMoveUp = moveUp.ID;
			// A TargetClientID sends both arrows' postbacks to that control. Otherwise each arrow
			// targets its own image ID.
			if (!string.IsNullOrEmpty(TargetClientID)) { targetClientIdMoveUp = TargetClientID; }
			moveUp.Attributes["style"] = "cursor: pointer;";
			// With grid client ID grdTasks and key 42, the postback argument reads
			// "grdTasks_moveup,42".
			moveUp.Attributes["onClick"] = "__doPostBack('" + targetClientIdMoveUp + "', '" + HGGrid.ClientID + "_moveup," + XSSHelper.SanitizeForScript(dataval) + "');";

			Image moveDown = new Image();
			moveDown.ID = "movedown_" + rowNum;
			moveDown.ImageUrl = DownImageUrl;
			moveDown.AlternateText = ResourceManager.GetGlobalResourceString("@Down");
			moveDown.ImageAlign = ImageAlign.AbsMiddle;
			moveDown.BorderStyle = BorderStyle.None;
			string targetClientIdMoveDown = moveDown.ID;
			if (!string.IsNullOrEmpty(TargetClientID)) { targetClientIdMoveDown = TargetClientID; }
			moveDown.Attributes["style"] = "cursor: pointer;";
			moveDown.Attributes["onClick"] = "__doPostBack('" + targetClientIdMoveDown + "', '" + HGGrid.ClientID + "_movedown," + XSSHelper.SanitizeForScript(dataval) + "');";

			StringBuilder sb = new StringBuilder();
			// The arrows render into a string buffer because the column returns markup instead of
			// writing to the page.
			HtmlTextWriter sw = new HtmlTextWriter(new StringWriter(sb, System.Globalization.CultureInfo.InvariantCulture));
			// The first row gets no up arrow, and the last row (RowCount - 1) gets no down arrow.
			// In a one-row grid both are skipped, and the cell falls back to a dash when
			// DashOnEmpty is set.
			if (rowNum > 0)
			{
				moveUp.RenderControl(sw);
			}
			if (rowNum < HGGrid.RowCount - 1)
			{
				moveDown.RenderControl(sw);
			}
			string returnStr = sb.ToString();
			if (string.IsNullOrEmpty(returnStr) && DashOnEmpty)
				returnStr = "-";

			return returnStr;
		}
	}
	#endregion
}
