/*
 * Tests TextAirCombinePanel, which rearranges a panel list and a layout grid in place and returns
 * null when it succeeds. Each test builds panel rows through ListAddRow with five columns: an
 * order id, width, height, type and air section. Column names can be remapped through a Key/Value
 * options list. The assertions check the row count, renumbered ids, widths, and the CATEGORY and
 * IF_ frame columns the call adds. Total width is kept in each case. A layout the call cannot
 * convert raises EpdBusinessException, and an empty layout is accepted.
 */
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Core.Exception;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using Xunit;

namespace RunItemBase.Tests
{
    public class AirPanelTests
    {
        private readonly TestRunItem item = new TestRunItem();

        /// <summary>
        /// Not readonly, because one test renames the columns before calling Panels. xUnit makes a
        /// new class instance for each test, so the change does not reach the other tests.
        /// </summary>
        private string panelColumns = "ORDER_ID,WIDTH,HEIGHT,TYPE,AIR_SECT_NO";

        /// <summary>
        /// Each object[] gives values in panelColumns order, read when Panels is called.
        /// </summary>
        private EpdList Panels(params object[][] rows)
        {
            var props = new EpdList();
            foreach (object[] row in rows)
            {
                item.ListAddRow(props, panelColumns, row);
            }
            return props;
        }

        [Fact]
        public void TextAirCombinePanelMergesNarrowPanelsAndWritesCategoriesAndFrames()
        {
            // Layout grid of two three-cell rows. Its cell values change along with the panel ids.
            var layout = new EpdList();
            item.ListAddRow(layout, "COL1,COL2,COL3", new object[] { 1, 2, 3 });
            item.ListAddRow(layout, "COL1,COL2,COL3", new object[] { 4, 5, null });
            EpdList props = Panels(
                new object[] { 1, 5, 4, 0, "A" }, new object[] { 2, 5, 4, 0, "A" }, new object[] { 3, 8, 4, 2, "B" },
                new object[] { 4, 9, 6, 0, "C" }, new object[] { 5, 9, 6, 6, "D" });

            // Null signals success; the results are read back from layout and props, which are
            // changed in place.
            Assert.Null(item.TextAirCombinePanel(layout, props, null));

            // The first layout row is expected to lose a cell, while the second keeps three cells,
            // ending in null.
            Assert.Equal(new object[] { 1, 3 }, layout[0].Values);
            Assert.Equal(new object[] { 2, 4, null }, layout[1].Values);
            Assert.Equal(new object[] { 1, 2, 3, 4 }, props.Select(o => o["ORDER_ID"]));
            // Five panels become four, and total width is kept: 5+5+8+9+9 = 36 before and 10+9+8+9
            // = 36 after. The two width-5 section A panels account for the 10.
            Assert.Equal(new object[] { 10, 9, 8, 9 }, props.Select(o => o["WIDTH"]));
            Assert.Equal(new[] { "0A", "A0", "00", "AAF" }, props.Select(o => o["CATEGORY"]));
            Assert.Equal("RIGHT", props[0]["IF_LOCATION1"]);
            Assert.Equal(10, props[0]["IF_LENGTH1"]);
            Assert.Equal(new object[] { 10, 18, 8 }, props.Take(3).Select(o => o["IF_LENGTH2"]));
            // Frame columns are set per panel; the last one gets no second frame location.
            Assert.False(props[3].ContainsKey("IF_LOCATION2"));
        }

        [Fact]
        public void TextAirCombinePanelReadsTheColumnNamesFromTheOptions()
        {
            // Height and section columns keep their default names because the options map only
            // ORDER_ID, WIDTH and TYPE to new names.
            panelColumns = "ID,W,HEIGHT,KIND,AIR_SECT_NO";
            var options = new EpdList();
            item.ListAddRow(options, "Key,Value", new object[] { "ORDER_ID", "ID" });
            item.ListAddRow(options, "Key,Value", new object[] { "WIDTH", "W" });
            item.ListAddRow(options, "Key,Value", new object[] { "TYPE", "KIND" });
            var layout = new EpdList();
            item.ListAddRow(layout, "COL1,COL2,COL3", new object[] { 1, 2, 3 });
            item.ListAddRow(layout, "COL1,COL2,COL3", new object[] { 4, 5, null });
            // Panels are given out of id order, and ids are expected in order 1 to 5 afterwards.
            EpdList props = Panels(
                new object[] { 3, 8, 4, 2, "B" }, new object[] { 2, 5, 4, 0, "A" }, new object[] { 1, 5, 4, 0, "A" },
                new object[] { 4, 15, 6, 0, "C" }, new object[] { 5, 9, 6, 6, "D" });

            Assert.Null(item.TextAirCombinePanel(layout, props, options));

            Assert.Equal(new object[] { 1, 2, 3, 4, 5 }, props.Select(o => o["ID"]));
            // All five panels stay, yet the widths are redistributed with the same total:
            // 8+5+5+15+9 = 42 and 8+10+7+8+9 = 42.
            Assert.Equal(new object[] { 8, 10, 7, 8, 9 }, props.Select(o => o["W"]));
            Assert.Equal("AAF", props[4]["CATEGORY"]);

            layout = new EpdList();
            item.ListAddRow(layout, "COL1,COL2", new object[] { 1, 2 });
            item.ListAddRow(layout, "COL1,COL2", new object[] { 3, 4 });
            // A second case with a two-column layout and four width-5 panels; every width is
            // expected unchanged.
            props = Panels(new object[] { 1, 5, 4, 0, "A" }, new object[] { 2, 5, 8, 2, "B" }, new object[] { 3, 5, 4, 0, "A" }, new object[] { 4, 5, 4, 0, "A" });
            Assert.Null(item.TextAirCombinePanel(layout, props, options));
            Assert.Equal(new object[] { 5, 5, 5, 5 }, props.Select(o => o["W"]));
        }

        [Fact]
        public void TextAirCombinePanelMergesPanelsThatFillTheStandardWidthAndLayoutsThatStartEmpty()
        {
            // The layout starts with a null cell, which the first assertion below expects to stay
            // in place.
            var layout = new EpdList();
            item.ListAddRow(layout, "COL1,COL2,COL3", new object[] { null, 1, 2 });
            item.ListAddRow(layout, "COL1,COL2,COL3", new object[] { 3, 4, null });
            EpdList props = Panels(
                new object[] { 1, 5, 4, 0, "A" }, new object[] { 2, 6, 4, 0, "A" },
                new object[] { 3, 4, 6, 2, "C" }, new object[] { 4, 9, 6, 2, "C" });

            Assert.Null(item.TextAirCombinePanel(layout, props, null));

            Assert.Equal(new object[] { null, 2 }, layout[0].Values);
            // Four panels become three, keeping total width 5+6+4+9 = 24 = 4+11+9.
            Assert.Equal(new object[] { 4, 11, 9 }, props.Select(o => o["WIDTH"]));
        }

        [Fact]
        public void TextAirCombinePanelReportsABrokenLayoutAndLeavesEmptyListsAlone()
        {
            var layout = new EpdList();
            item.ListAddRow(layout, "COL1", new object[] { 7 });

            // A single-cell layout is rejected with this exact message, while an empty layout
            // passes and returns null.
            var error = Assert.Throws<EpdBusinessException>(() => item.TextAirCombinePanel(layout, Panels(new object[] { 1, 5, 4, 0, "A" }), null));
            Assert.Equal("convert failed!", error.Message);
            Assert.Null(item.TextAirCombinePanel(new EpdList(), Panels(new object[] { 1, 5, 4, 0, "A" }), null));
        }
    }
}
