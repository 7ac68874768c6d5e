/*
 * Holds tabular report data: an array of column names plus a list of rows, each row a dictionary
 * of values. Both are stored as given, with no copying and no check that row keys match the
 * columns.
 */
using System.Collections.Generic;


namespace ElreVan.Reports
{
    public class CSVData
    {
        public CSVData(string[] columnNames, List<Dictionary<string, object>> data)
        {
            ColumnNames = columnNames;
            Data = data;
        }

        private List<Dictionary<string, object>> data;

        public List<Dictionary<string, object>> Data
        {
            get { return data; }
            set { data = value; }
        }

        private string[] columnNames;

        public string[] ColumnNames
        {
            get { return columnNames; }
            set { columnNames = value; }
        }
    }
}
