/*
 * Builds HTML report files from tabular data. Rows come either as a list of string-to-object
 * dictionaries or as any object with a Count property and an integer Item indexer.
 * GetListFromObject reads such an object by reflection into dictionaries. SaveReportToFile writes
 * the head, the title and the record count, then appends the table from GetHtmlTable. The table's
 * closing tags also close the CENTER, h5, pre, BODY and HTML elements opened before it, so the two
 * must be used together.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using ElreVan.Utilities;

#endregion

namespace ElreVan.Reports
{
    public class HTMLReports
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Dictionary<string, object>> GetListFromObject(string[] columnNames, object reportData)
        {
            Tracer.LogEntrace(columnNames.Length);
            var listRows = new List<Dictionary<string, object>>();

            var rowsCount = (int) reportData.GetType().InvokeMember("Count",
                System.Reflection.BindingFlags.GetProperty, null, reportData, null);
            for (var counter = 0; counter < rowsCount; counter++)
            {
                var row = new Dictionary<string, object>();
                // Passing the counter as the argument reads the indexer, as reportData[counter]
                // would.
                var rowObject = reportData.GetType().InvokeMember("Item",
                    System.Reflection.BindingFlags.GetProperty, null, reportData,
                    new object[] {counter});

                for (var column = 0; column < columnNames.Length; column++)
                {
                    // Each column name must be the name of a public property on the row object, or
                    // InvokeMember throws. Values are kept as strings, with null becoming an empty
                    // string, and a repeated column name makes Add throw.
                    var value = rowObject.GetType().InvokeMember(columnNames[column],
                        System.Reflection.BindingFlags.GetProperty, null, rowObject, null);
                    row.Add(columnNames[column], value != null ? value.ToString() : string.Empty);
                }
                listRows.Add(row);
            }
            Tracer.LogExit(listRows.Count);
            return listRows;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveReportToFile(string[] columnNames, object reportData, string filePath, string description
            , string header, int noofRecords)
        {
            Tracer.LogEntrace(columnNames.Length, description, header);
            // Converts the object to dictionaries first, then writes them with the same column
            // order.
            SaveReportToFile(columnNames, GetListFromObject(columnNames, reportData), filePath, description, header,
                noofRecords);
            Tracer.LogExit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveReportToFile(string[] columnNames, List<Dictionary<string, object>> data,
            string filePath, string description, string header, int noOfRecords)
        {
            Tracer.LogEntrace(columnNames.Length, data.Count, description, header, noOfRecords);

            var htmlTable = new StringBuilder();
            htmlTable.Append("<HTML><HEAD>");
            // Header and description are written verbatim, unlike cell values, which GetHtmlTable
            // encodes.
            htmlTable.Append(header);
            htmlTable.Append("\r\n</HEAD><h1 style=\"text-align: center; line-height: 10px;\">");

            htmlTable.Append(description);
            htmlTable.Append("</h1>");
            htmlTable.Append("\r\n<BODY>\r\n");
	    // noOfRecords is printed as given and is not checked against the number of rows in data.
	    htmlTable.Append("<h3 align=\"center\">Total records: " + noOfRecords);
	    htmlTable.Append("</h3> ");
            htmlTable.Append("\r\n<CENTER>\r\n<h5>\r\n    <pre>");
            htmlTable.Append(GetHtmlTable(columnNames, data));

            // The file is opened once the text is built, so a failure while building leaves an
            // earlier file as it was. FileMode.Create replaces any existing file at the path.
            var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Write);
            var streamWriter = new StreamWriter(fileStream);
            try
            {
                streamWriter.Write(htmlTable);
            }
            finally
            {
                // Closing the writer flushes the text and also closes the underlying file stream.
                streamWriter.Close();
            }
            Tracer.LogExit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetHtmlTable(string[] columnNames, List<Dictionary<string, object>> data)
        {
            Tracer.LogEntrace(columnNames.Length, data.Count);
            var html = new StringBuilder();
            html.Append(
                "<TABLE \r\n        style=\"BORDER-RIGHT: black 2px solid; BORDER-TOP: black 1px solid; BORDER-LEFT: black 2px solid; WIDTH: 100%; BORDER-BOTTOM: black 3px solid; BORDER-COLLAPSE: collapse\"\r\n        cellSpacing=5 cellPadding=1 rules=all border=1 align=\"center\">            \r\n");
            html.Append("<TR>");
            foreach (string header in columnNames)
            {
                html.Append("\r\n<TD style=\"FONT-SIZE: 8pt; FONT-FAMILY: Verdana\">");
                html.Append(header + "</TD>");
            }
            html.Append("\r\n</TR>");

            // The flag alternates the row styles: with three rows, the first and third get the
            // maroon style and the second gets the plain font style.
            var oddRow = true;
            foreach (var row in data)
            {
                if (oddRow)
                {
                    html.Append("\r\n<TR\r\nstyle=\" color:maroon;background-color:#F7F7DE;\">");
                    oddRow = false;
                }
                else
                {
                    html.Append("\r\n<TR\r\n        style=\"FONT-FAMILY: 'MS UI Gothic'\">");
                    oddRow = true;
                }
                foreach (var column in columnNames)
                {
                    html.Append("\r\n<TD style=\"COLOR: Black\">");
                    // Cells follow the order of columnNames, so a row lacking a column still gets
                    // an empty cell and later cells stay under their headers.
                    if (row.ContainsKey(column))
                        html.Append(WebUtility.HtmlEncode(Convert.ToString(row[column])));
                    else
                        html.Append(""); // Empty padding is needed to the missing column
                    html.Append("</TD>");
                }
                html.Append("</TR>");
            }
            html.Append("</TABLE>  </pre> </h5></CENTER>\r\n</BODY>\r\n</HTML>");
            Tracer.LogExit(html);
            return html;
        }
    }
}
