/*
 * Plain public-field classes for grid data: a set of rows with checked row keys and a total count,
 * each row holding its cells and URLs, plus column width limits.
 */
namespace EvbeDex.HyperControls
{
    public class SuperHyperData
    {
        public SuperHyperRow[] rows;
        public string[] checkedRows;
        public int totalRows;
        public string dirtyKey;
        public string labelText;
        public string additionalJavascript;
    }

    public class SuperHyperRow
    {
        public string uid;
        public int rowNumber;
        public bool d;
        public bool n;
        public SuperHyperColumn[] columns;
        public string[] urls;
    }

    public class ColumnWidth
    {
        public int min;
        public int max;
        public bool percent;
        public bool locked;
    }

    public class SuperHyperColumn
    {
        public string v;
        public string c;
    }
}
