/*
 * Renders one grid cell from several properties of a row by formatting them together with
 * DataFormatString; when no fields are set, it defers to the base column.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    public class HGMultipleDataColumn : HGDataColumn
    {
        protected string _dataFields = string.Empty;
        protected string[] _dataFieldArray = new string[0];
        protected object[] tempvals;

        public string DataFields
        {
            get
            {
                return _dataFields;
            }
            set
            {
                _dataFields = value;
                // The array is rebuilt on every assignment so it matches the string; its order
                // decides which value fills {0}, {1} and so on.
                _dataFieldArray = _dataFields.Split(',');
            }
        }

        public HGMultipleDataColumn() : base()
        {
        }

        public HGMultipleDataColumn(string DataField, string FormatString, string HeaderText) : this()
        {
            DataFields = DataField;
            this.HeaderText = HeaderText;
            DataFormatString = FormatString;
        }

        public override string RenderedString(object dataItem, string gridname, int rowNum)
        {
            string s = String.Empty;
            if (!String.IsNullOrEmpty(DataFields))
            {
                // The buffer is kept on the column and reused between rows; it is reallocated only
                // when the number of fields changes.
                if (tempvals == null || tempvals.Length != _dataFieldArray.Length)
                {
                    tempvals = new object[_dataFieldArray.Length];
                }

                int x = 0;
                foreach (string f in _dataFieldArray)
                {
                    tempvals[x] = DataBinder.GetPropertyValue(dataItem, f);
                    x++;
                }

                // Example: fields "First,Last" with the format "{1}, {0}" and the values Ann and
                // Lee give "Lee, Ann".
                s = string.Format(DataFormatString, tempvals);

                // The dash is used only when the whole formatted text is empty, and it is then
                // encoded like any other result.
                if (DashOnEmpty && string.IsNullOrEmpty(s))
                {
                    s = DashString;
                }

                if (HtmlEncode)
                {
                    s = HttpUtility.HtmlEncode(s);
                }
                return s;
            }
            else
            {
                return base.RenderedString(dataItem, gridname, rowNum);
            }
        }
    }
}
