/*
 * Covers CSV export, HTML reports built from dictionaries or plain objects, and the Site class
 * that attaches a component to a container. The assertions pin exact output: CSV quoting and empty
 * fields for missing keys, HTML cells separated by CRLF, encoding of cell text, and the record
 * count line.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using ElreVan.Reports;
using Xunit;

namespace ElreVan.Tests
{
    public class ReportsTests
    {
        public class Server
        {
            public string Name { get; set; }
            public int Disks { get; set; }
        }

        [Fact]
        public void CsvExportQuotesFieldsAndFillsMissingColumns()
        {
            using (var temp = new TempFolder())
            {
                // The file is pre-filled with longer text, so the test fails if Export leaves old
                // characters after its own output.
                string file = temp.File("report.csv", "an older and much longer file's text");
                var rows = new List<Dictionary<string, object>>
                {
                    new Dictionary<string, object> { { "Name", "web, \"east\"" }, { "Disks", 2 } },
                    new Dictionary<string, object> { { "Name", "db" } },
                };

                CSVExport.Export(new CSVData(new[] { "Name", "Disks" }, rows), file);

                // A field holding a comma or quote is wrapped in quotes with each inner quote
                // doubled; the second row has no Disks, so it ends with an empty field after the
                // comma.
                Assert.Equal(new[] { "Name,Disks", "\"web, \"\"east\"\"\",2", "db," }, File.ReadAllLines(file));
            }
        }

        [Fact]
        public void HtmlReportOfObjectsHoldsTheirRows()
        {
            using (var temp = new TempFolder())
            {
                string file = Path.Combine(temp.Path, "report.html");
                var servers = new List<Server> { new Server { Name = "web", Disks = 2 }, new Server { Name = "db", Disks = 4 } };

                // Server rows are objects rather than dictionaries, and the expected cells hold
                // values of the Name and Disks properties.
                HTMLReports.SaveReportToFile(new[] { "Name", "Disks" }, servers, file, "Servers", "<TITLE>Inventory</TITLE>", servers.Count);

                string html = File.ReadAllText(file);
                Assert.StartsWith("<HTML><HEAD><TITLE>Inventory</TITLE>", html);
                Assert.Contains("Total records: 2", html);
                // Cells are joined by CRLF, so this exact text is expected on every platform.
                Assert.Contains("<TD style=\"COLOR: Black\">db</TD>\r\n<TD style=\"COLOR: Black\">4</TD>", html);
                Assert.EndsWith("</HTML>", html);
            }
        }

        [Fact]
        public void HtmlTableEncodesCellsAndPadsMissingColumns()
        {
            var rows = new List<Dictionary<string, object>> { new Dictionary<string, object> { { "Disks", "<b>&" } } };

            string html = HTMLReports.GetHtmlTable(new[] { "Name", "Disks" }, rows).ToString();

            Assert.Contains("<TD style=\"COLOR: Black\"></TD>\r\n<TD style=\"COLOR: Black\">&lt;b&gt;&amp;</TD>", html);
            // Four "<TD" openings for two columns and one row fix the table's total cell count, so
            // an extra or dropped cell fails.
            Assert.Equal(4, Regex.Matches(html, "<TD").Count);
        }

        [Fact]
        public void SiteGivesAComponentItsContainerAndName()
        {
            var container = new Container();
            var component = new Component();
            // The expected Site gives back the container it was built with, reports DesignMode
            // false, and returns null from GetService even for IContainer.
            component.Site = new Site(container, component) { Name = "viewer" };

            Assert.Same(container, component.Container);
            Assert.Equal("viewer", component.Site.Name);
            Assert.False(component.Site.DesignMode);
            Assert.Null(component.Site.GetService(typeof(IContainer)));
        }
    }
}
