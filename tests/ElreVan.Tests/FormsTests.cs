/*
 * Exercises the Windows Forms helpers: ExceptionDialog's two text boxes and its OK button, and
 * DataGridViewHelper reading a grid whose first column is a checkbox. The Grid helper builds that
 * grid, and the tests expect checked rows to decide which rows and serial numbers come back. The
 * tests also expect the header "Host Name" to surface as the key "HostName".
 */
using System.Linq;
using System.Windows.Forms;
using ElreVan.CustomDialog;
using ElreVan.ElreVanSystem.Windows.Forms;
using Xunit;

namespace ElreVan.Tests
{
    public class FormsTests
    {
        [Fact]
        public void ExceptionDialogShowsTheExceptionAndClosesOnOk()
        {
            var dialog = new ExceptionDialog();
            dialog.SetExceptionMessage("Disk full");
            dialog.SetExceptionTraceStack("at FileUtil.CopyFolder");
            dialog.Show();

            // Ordering by length matches the two boxes to the expected strings whatever order the
            // controls were added in.
            Assert.Equal(new[] { "Disk full", "at FileUtil.CopyFolder" }, dialog.Controls.OfType<TextBox>().Select(t => t.Text).OrderBy(t => t.Length));
            // Single throws unless the dialog holds exactly one Button.
            dialog.Controls.OfType<Button>().Single().PerformClick();
            Assert.True(dialog.IsDisposed);
        }

        private static DataGridView Grid(params bool[] checkedRows)
        {
            // AllowUserToAddRows is off, so the grid has no trailing blank row for the helpers to
            // read.
            var grid = new DataGridView { AllowUserToAddRows = false };
            grid.Columns.Add(new DataGridViewCheckBoxColumn());
            grid.Columns.Add("Sno", "Sno");
            grid.Columns.Add("Host", "Host Name");
            // Row n gets checkbox checkedRows[n], serial n+1 and host "host"+n, e.g. Grid(false,
            // true) gives (false, 1, host0) and (true, 2, host1).
            for (int row = 0; row < checkedRows.Length; row++)
                grid.Rows.Add(checkedRows[row], row + 1, "host" + row);
            return grid;
        }

        [Fact]
        public void GridWithNoCheckedRowGivesAllItsRows()
        {
            DataGridView grid = Grid(false, false);

            // With no row checked, every row comes back and no serial number is selected.
            Assert.Equal(new[] { "Sno", "HostName" }, DataGridViewHelper.GetColumnNames(grid));
            Assert.Equal(new[] { "host0", "host1" }, DataGridViewHelper.GetCollectionOfDictFromDGV(grid).Select(row => row["HostName"]));
            Assert.Empty(DataGridViewHelper.GetSelectedRowWrapper(grid));
        }

        [Fact]
        public void GridWithACheckedRowGivesThatRowAndItsSerialNumber()
        {
            DataGridView grid = Grid(false, true, false);

            Assert.Equal("host1", Assert.Single(DataGridViewHelper.GetListOfDictFromDGV(grid))["HostName"]);
            // The selected wrapper holds the Sno of the checked row, 2 for the second of three
            // rows.
            Assert.Equal(new object[] { 2 }, DataGridViewHelper.GetSelectedRowWrapper(grid));
        }
    }
}
