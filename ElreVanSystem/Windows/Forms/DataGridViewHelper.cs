/*
 * Reads Windows Forms grids into rows of header-to-text dictionaries and lists their column names,
 * for XML and HTML reports. A row counts as checked when its first cell holds true. When no row is
 * checked the whole grid is used instead, while the Sno list stays limited to checked rows. Header
 * texts have their spaces removed everywhere, so the names from GetColumnNames match the keys of
 * the row dictionaries.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ElreVan.Utilities;

#endregion

namespace ElreVan.ElreVanSystem.Windows.Forms
{
    public class DataGridViewHelper
    {
        /// <summary>
        ///     Get the column names from given data grid view
        /// </summary>
        /// <param name="datagridView">Data grid view</param>
        /// <returns>Collection of column names</returns>
        /// <remarks>Column names dont have null or empty field</remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Collection<string> GetColumnNames(DataGridView datagridView)
        {
            Tracer.LogEntrace();
            var dataGridViewColumnNames = new Collection<string>();
            // Checkbox columns are not skipped here, although the row dictionaries leave them out,
            // so such a column becomes a report column with empty cells.
            foreach (DataGridViewColumn dgvColumn in datagridView.Columns)
                if ((dgvColumn.Visible) && (dgvColumn.HeaderText != string.Empty))
                    dataGridViewColumnNames.Add(dgvColumn.HeaderText.Replace(" ", ""));
            Tracer.LogExit(dataGridViewColumnNames.Count);
            return dataGridViewColumnNames;
        }

        /// <summary>
        ///     Get the selected rows of the given data grid view
        /// </summary>
        /// <param name="dataGridView"> Data grid view</param>
        /// <returns>Selected rows as collection of Generic dictionary</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Collection<Dictionary<string, string>> GetSelectedCollection(DataGridView dataGridView)
        {
            Tracer.LogEntrace();
            var collectionOfDictFromDGV = new Collection<Dictionary<string, string>>();
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                var dict = new Dictionary<string, string>();
                // The as bool? cast yields null for an empty or non-boolean cell, so such rows
                // count as unchecked.
                var selectionStatus = row.Cells[0].Value as bool?;
                if ((selectionStatus.HasValue) && (selectionStatus.Value))
                {
                    foreach (DataGridViewColumn column in dataGridView.Columns)
                        if ((!column.GetType().Equals(typeof (DataGridViewCheckBoxColumn))) && (column.Visible) &&
                            (!string.IsNullOrEmpty(row.Cells[column.Index].FormattedValue.ToString())))
                            dict.Add(column.HeaderText.Replace(" ", ""), row.Cells[column.Index].FormattedValue.ToString());
                    collectionOfDictFromDGV.Add(dict);
                }
            }
            Tracer.LogExit(collectionOfDictFromDGV.Count);
            return collectionOfDictFromDGV;
        }

        /// <summary>
        ///     Get collection of dictionary from given datagridview
        /// </summary>
        /// <param name="datagridView">Data grid view</param>
        /// <remarks> 
        /// This method will get collection of dictionary from the various datagridview object    
        /// for creating xml and saving report.
        /// </remarks>
        /// <returns>Cllection of generic dictionary</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Collection<Dictionary<string, string>> GetCollectionOfDictFromDGV(DataGridView datagridView)
        {
            Tracer.LogEntrace();
            var collectionOfDictFromDGV = new Collection<Dictionary<string, string>>();
            var selectedCollection = GetSelectedCollection(datagridView);
            // Example: with five rows and two checked, only those two are returned; with none
            // checked, all five are.
            if (selectedCollection.Count == 0)
            {
                // Rows also holds the new-row placeholder when the grid lets users add rows, so
                // that row adds a dictionary too in this case.
                foreach (DataGridViewRow row in datagridView.Rows)
                {
                    var dict = new Dictionary<string, string>();
                    foreach (DataGridViewColumn column in datagridView.Columns)
                        if ((!column.GetType().Equals(typeof (DataGridViewCheckBoxColumn))) && (column.Visible) &&
                            (!string.IsNullOrEmpty(row.Cells[column.Index].FormattedValue.ToString())))
                            dict.Add(column.HeaderText.Replace(" ", ""), row.Cells[column.Index].FormattedValue.ToString());
                    collectionOfDictFromDGV.Add(dict);
                }
            }
            else
                collectionOfDictFromDGV = selectedCollection;
            Tracer.LogExit(collectionOfDictFromDGV.Count);
            return collectionOfDictFromDGV;
        }

        /// <summary>
        /// Get the collection of list of data grid view
        /// </summary>
        /// <param name="dataGridView"> Data grid view</param>
        /// <returns>List of generic dictionary</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Dictionary<string, object>> GetListOfDictFromDGV(DataGridView dataGridView)
        {
            Tracer.LogEntrace();
            var listOfDict = new List<Dictionary<string, object>>();
            // Values are copied into object-valued dictionaries, the shape
            // HTMLReports.GetHtmlTable takes, and they remain strings.
            var collectionOfDictFromDGV = GetCollectionOfDictFromDGV(dataGridView);
            foreach (var row in collectionOfDictFromDGV)
            {
                var dict = new Dictionary<string, object>();
                foreach (var column in row)
                    dict.Add(column.Key, column.Value);
                listOfDict.Add(dict);
            }
            Tracer.LogExit(listOfDict.Count);
            return listOfDict;
        }

        /// <summary>
        /// Get the serial no of seleted rows
        /// </summary>
        /// <param name="dataGridView"> Data grid view</param>
        /// <returns>Serial no of seleted rows</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> GetSelectedRowWrapper(DataGridView dataGridView)
        {
            Tracer.LogEntrace();
            var data = new List<object>();
            // Unlike GetCollectionOfDictFromDGV, there is no fallback to all rows, so with nothing
            // checked the list is empty.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                var selectionStatus = row.Cells[0].Value as bool?;
                if ((selectionStatus.HasValue) && (selectionStatus.Value))
                    data.Add(row.Cells["Sno"].Value);
            }
            Tracer.LogExit(data.Count);
            return data;
        }
    }
}
