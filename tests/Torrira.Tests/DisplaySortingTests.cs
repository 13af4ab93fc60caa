/*
 * Checks that DisplaySorting.SortTorriraDataList reorders a VoxDataList's rows by a column, whole
 * rows moving together, and leaves deleted rows out.
 */
using System.Data;
using Torrira.Business.DataLayer;
using Torrira.Common.Collections;
using Xunit;

namespace Torrira.Tests
{
    public class DisplaySortingTests
    {
        [Fact]
        public void SortsTheRowsOfADataListByAColumn()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ID", typeof(uint));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1u, "Paris");
            table.Rows.Add(2u, "Lyon");
            table.Rows.Add(3u, "Nantes");
            VoxDataList list = new VoxDataList(table);

            // A string column sorts alphabetically: Lyon, Nantes, Paris.
            DisplaySorting.SortTorriraDataList(list, "Name");

            Assert.Equal(3, list.RowCount());
            Assert.Equal(new[] { "Lyon", "Nantes", "Paris" }, new[] { list.GetRowStringValue(0, "Name"), list.GetRowStringValue(1, "Name"), list.GetRowStringValue(2, "Name") });
            // Lyon's ID 2 comes first with it, so whole rows move and not just the sorted column.
            Assert.Equal(2u, list.GetRowUIntValue(0, "ID"));

            // A deleted row is left out of the sorted rows.
            table.AcceptChanges();
            // After the first sort the table's own Rows[0] is Lyon; AcceptChanges lets Delete mark
            // it instead of removing it, and sorting by ID then gives Paris (1) and Nantes (3).
            table.Rows[0].Delete();
            DisplaySorting.SortTorriraDataList(list, "ID");
            Assert.Equal(2, list.RowCount());
            Assert.Equal(new[] { "Paris", "Nantes" }, new[] { list.GetRowStringValue(0, "Name"), list.GetRowStringValue(1, "Name") });
        }
    }
}
