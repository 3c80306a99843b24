/*
 * Tests the list formula functions of TestRunItem on EpdList: building a typed list from a table,
 * indexed and unindexed lookups, row and column queries, editing, sorting and merging rows. Row
 * numbers in these functions are 1-based. Cell text is converted to the type of a matching
 * run-item property, and other columns stay as text. ListGetTable builds an index on the named
 * column. Indexes follow Load, RebuildIndex and column deletion as EpdList defines them.
 */
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Core.Exception;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using Xunit;

namespace RunItemBase.Tests
{
    public class ListTests
    {
        private readonly TestRunItem item = new TestRunItem { Finish = "PAINT" };

        /// <summary>
        /// Three rows: A with Qty 2, B with 3, A with 5. Deleting row 1 first empties the list that
        /// ListNew(0, …) returns.
        /// </summary>
        private EpdList Parts()
        {
            EpdList list = item.ListNew(0, "Code,Qty");
            item.ListDeleteRow(list, 1);
            item.ListAddRow(list, "Code,Qty", new object[] { "A", 2.0 });
            item.ListAddRow(list, "Code,Qty", new object[] { "B", 3.0 });
            item.ListAddRow(list, "Code,Qty", new object[] { "A", 5.0 });
            return list;
        }

        [Fact]
        public void ListGetTableTypesTheCellsByTheRunItemPropertiesAndIndexesThem()
        {
            // Table "L" has a header and three rows. "NA" becomes null, and Width text becomes a
            // double.
            item.SetTable("L", new[] { "Width", "Finish", "Code" },
                new[] { "100", "@Finish", "A" }, new[] { "NA", "MIRROR", "B" }, new[] { "200", "PAINT", "C" });

            // Only Finish is indexed, so the Width lookups below find nothing even though a row
            // with 200 exists.
            EpdList list = item.ListGetTable("L", "Finish");

            Assert.Equal(new object[] { 100.0, "PAINT", "A" }, list[0].Values);
            Assert.Null(list[1]["Width"]);
            Assert.Equal(new[] { "A", "C" }, item.ListFindIndex(list, new[] { "Finish" }, new[] { "PAINT" }).Select(o => o["Code"]));
            Assert.Equal("B", item.ListFindSingleValueIndex(list, "Finish", "MIRROR", "Code"));
            Assert.Null(item.ListFindSingleValueIndex(list, "Finish", "WOOD", "Code"));
            Assert.Null(item.ListFindSingleValueIndex(list, "Width", "200", "Code"));
            Assert.Empty(item.ListFindIndex(list, new[] { "Width" }, new[] { "200" }));

            // After indexing both columns, "200,PAINT" is split into one value per column and
            // matches row C. An unknown result column gives null, and indexing an unknown column
            // fails.
            Assert.True(item.ListRebuildIndex(list, "Width,Finish"));
            Assert.Equal("C", item.ListFindSingleValueIndex(list, "Width,Finish", "200,PAINT", "Code"));
            Assert.Null(item.ListFindSingleValueIndex(list, "Width,Finish", "200,PAINT", "Missing"));
            Assert.False(item.ListRebuildIndex(list, "Missing"));
            Assert.Null(item.ListGetTable("None", "Finish"));

            // Load rebuilds the Finish index over the remaining rows, so only C matches.
            list.Load(list.Where(o => (string)o["Code"] != "A").ToList());
            Assert.Equal(new[] { "C" }, item.ListFindIndex(list, new[] { "Finish" }, new[] { "PAINT" }).Select(o => o["Code"]));
            // Deleting Width also drops the Width,Finish index, so the combined lookup returns
            // null.
            Assert.Equal(1, item.ListDeleteColumns(list, new[] { "Width" }));
            Assert.Null(item.ListFindSingleValueIndex(list, "Width,Finish", "200,PAINT", "Code"));
        }

        [Fact]
        public void ListQueriesFindCountAndReadRowsAndColumns()
        {
            EpdList list = Parts();

            Assert.Equal(new[] { "A", "A" }, item.ListFind(list, (row, i) => (string)((DynamicModel)row)["Code"] == "A").Select(o => o["Code"]));
            // i is the 1-based row number: excluding row 2 leaves 2 rows, and row 2 holds Qty 3.0.
            Assert.Equal(2, item.ListCount(list, (row, i) => i != 2));
            Assert.Equal(3, item.ListCount(list));
            Assert.Equal(3.0, item.ListFindSingleValue(list, (row, i) => i == 2, "Qty"));
            Assert.Null(item.ListFindSingleValue(list, (row, i) => true, "Missing"));
            Assert.Equal(new[] { "Code" }, item.ListFindColumns(list, (value, i, col) => value is string));
            Assert.Equal(new[] { "Code", "Qty" }, item.ListFindColumns(list, (value, i, col) => i == 3, 1));
            // Matching rows come back as double? row numbers; row 2 matches both because it holds
            // B and 3.
            Assert.Equal(new double?[] { 2 }, item.ListFindRows(list, (value, i, col) => item.Equal(value, "B") || item.Equal(value, "3")));
            Assert.Equal(new double?[] { 1, 3 }, item.ListFindRows(list, (value, i, col) => item.Equal(value, "A"), 1));
            // Returns the first matching row number (5 matches 5.0 in row 3), 0 for no match and
            // -1 for an unknown column. An empty column name throws.
            Assert.Equal(3, item.ListIsExist(list, "Qty", "5"));
            Assert.Equal(0, item.ListIsExist(list, "Qty", 7));
            Assert.Equal(-1, item.ListIsExist(list, "Missing", 7));
            Assert.Throws<EpdBusinessException>(() => item.ListIsExist(list, "", 7));
            // Reads out of range give null, and values come back as text, so 3.0 reads as "3".
            Assert.Equal("B", item.ListGetAtCol(list, 2, "Code"));
            Assert.Null(item.ListGetAtCol(list, 4, "Code"));
            Assert.Equal(2, item.ListColCount(list));
            Assert.Equal("Qty", item.ListGetColName(list, 2));
            Assert.Null(item.ListGetColName(list, 3));
            Assert.Equal(new[] { "B", "3" }, item.ListGetRowArray(list, 2));
            Assert.Equal(new[] { "2", "3", "5" }, item.ListGetColArray(list, "Qty"));
            Assert.Null(item.ListGetColArray(list, "Missing"));
        }

        [Fact]
        public void ListEditingAddsSetsAndDeletesRowsAndColumns()
        {
            EpdList list = item.ListNew(2, "Code,Width");
            // ListNew(2, …) gives two rows, and each add returns the new row count.
            // ListAddRowByList appends the three part rows, making 7.
            Assert.Equal(3, item.ListAddRow(list));
            Assert.Equal(4, item.ListAddRow(list, new[] { "Code", "Width" }, new object[] { "D" }));
            Assert.Equal(7, item.ListAddRowByList(list, item.ListAddCol(Parts(), "Width")));

            Assert.Equal("X", item.ListSetValue(list, 1, "Code", "X"));
            Assert.Null(item.ListSetValue(list, 1, "Missing", "X"));
            Assert.Equal("Y,1.5", item.ListSetValueToRow(list, 2, new[] { "Y", "1.5" }));
            // A single value fills every column of the row, and the return joins the written
            // values.
            Assert.Equal("7,7", item.ListSetValueToRow(list, 3, "7"));
            Assert.Equal("9,9,9,9,9,9,9", item.ListSetValueToCol(list, "Width", "9"));
            // A two-value array writes only rows 1 and 2, so row 3 keeps "7". Width values read
            // back as 9.0 because the text is typed.
            Assert.Equal("a,b", item.ListSetValueToCol(list, "Code", new[] { "a", "b" }));
            Assert.Equal(new object[] { "a", 9.0 }, list[0].Values);
            Assert.Equal(new object[] { "7", 9.0 }, list[2].Values);
            Assert.Equal(new object[] { "A", 9.0 }, list[4].Values);

            // ListAddCol returns a new list with the extra column and copied values; the original
            // keeps two columns.
            EpdList wider = item.ListAddCol(list, "Extra");
            Assert.Equal(new[] { "Code", "Width", "Extra" }, wider.GetColumns());
            Assert.Equal(2, list.GetColumns().Count);
            Assert.Equal("a", wider[0]["Code"]);

            // Duplicates and out-of-range numbers are ignored, so only rows 1 and 7 go. Deleting
            // row 1 again leaves 7, D, A, B.
            Assert.Equal(2, item.ListDeleteRows(list, new double?[] { 1, 7, 9, 1 }));
            Assert.Equal(1, item.ListDeleteRow(list, 1));
            Assert.Equal(new[] { "7", "D", "A", "B" }, item.ListGetColArray(list, "Code"));
            Assert.Equal(1, item.ListDeleteColumns(list, new[] { "Width", "Missing" }));
            Assert.Equal(new[] { "Code" }, list.GetColumns());

            while (list.Count > 0) item.ListDeleteRow(list, 1);
            Assert.Equal(new[] { "Code" }, list.GetColumns());
            Assert.Equal(new[] { "Code" }, item.ListAddCol(list, "Code").GetColumns());
            Assert.Throws<EpdBusinessException>(() => item.ListDeleteRow(list, 1));
        }

        [Fact]
        public void ListSortAndListSameRowArrayOpOrderAndMergeRows()
        {
            EpdList list = Parts();
            list = item.ListAddCol(list, "Total");

            // The second argument gives one flag per column: blank keeps ascending and "NO"
            // reverses. "Code,Qty" with ",NO" gives A5, A2, B3. Sorting on Code alone keeps A2
            // before A5.
            EpdList sorted = item.ListSort(list, "Code,Qty", ",NO");
            Assert.Equal(new[] { "A5", "A2", "B3" }, sorted.Select(o => "" + o["Code"] + o["Qty"]));
            Assert.Equal(new[] { "B3", "A2", "A5" }, item.ListSort(list, "Code", "NO").Select(o => "" + o["Code"] + o["Qty"]));

            // Groups rows by Code and writes the Qty sum of each group into Total on its first
            // row: 2+5 = 7. The single-row B group keeps a null Total.
            EpdList merged = item.ListSameRowArrayOp(list, new[] { "Code" }, "Qty", "Total");
            Assert.Equal(new object[] { "A", 2.0, 7.0 }, merged[0].Values);
            Assert.Equal(new object[] { "B", 3.0, null }, merged[1].Values);
            // An unknown target column returns the same list instance unchanged.
            Assert.Same(list, item.ListSameRowArrayOp(list, new[] { "Code" }, "Qty", "Missing"));
        }
    }
}
