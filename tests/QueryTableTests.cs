/*
 * Checks how design-table lookups pick rows by testing each cell against the item property that
 * its column names. Every case starts from Item, and Matches reduces one cell test to a one-row
 * table, so a cell matches exactly when QueryTable returns hit. The cases cover row choice and the
 * cell syntax for numbers, the != and ! markers, arrays, NA, ALL, ELSE and column mappings.
 */
using Xunit;

namespace RunItemBase.Tests
{
    public class QueryTableTests
    {
        private static TestRunItem Item()
        {
            return new TestRunItem
            {
                Finish = "PAINT", Width = 1200, Height = 2100, Fire = true,
                Options = new[] { "A", "B", "C" }, Sizes = new double?[] { 100, 1600 }, Flags = new bool?[] { true, true },
            };
        }

        /// <summary>
        /// SetTable replaces table T on every call, so each check sees only this one row.
        /// </summary>
        private static bool Matches(TestRunItem item, string column, string cell)
        {
            item.SetTable("T", new[] { column, "PN" }, new[] { cell, "hit" });
            return item.QueryTable("T", "PN") == "hit";
        }

        [Fact]
        public void QueryTablePicksTheRowWhoseCellsAllMatchTheProperties()
        {
            var item = Item();
            // Row 3 is the first row to match: 1200 is a whole number of 200 steps from 0, PAINT
            // is listed, Fire is true and no option is D. Its @Finish result yields PAINT.
            item.SetTable("T", new[] { "Width", "Finish", "Fire", "Options", "PN" },
                new[] { "(0,1000]", "ANY", "ANY", "ANY", "P-1" },
                new[] { "(1000,$)", "MIRROR", "ANY", "ANY", "P-2" },
                new[] { "[0,$)/200", "PAINT,HAIRLINE", "YES", "!D", "@Finish" },
                new[] { "ELSE", "ANY", "ANY", "ANY", "P-ELSE" },
                new[] { "1200,2000", "ANY", "Y", "ANY", "P-3" });

            Assert.Equal("PAINT", item.QueryTable("T", "PN"));
            // Row 5 matches too, yet the ELSE row is absent although 1200 passes IsWidthInRange,
            // so ELSE counts only when no other row matched. Passing true in the later call stops
            // at the first match.
            Assert.Equal(new[] { "PAINT", "P-3" }, item.QueryTable3D("T", "PN"));

            item.Width = 2000;
            item.Finish = "MIRROR";
            Assert.Equal(new[] { "P-2", "P-3" }, item.QueryTable3D("T", "PN", false));
            Assert.Equal(new[] { "P-2" }, item.QueryTable3D("T", "PN", true));

            item.Width = 2500;
            item.Finish = "WOOD";
            Assert.Equal(new[] { "P-ELSE" }, item.QueryTable3D("T", "PN"));
        }

        [Fact]
        public void QueryTableDoWhile3DGivesOneResultForEachElementOfAnArrayProperty()
        {
            var item = Item();
            item.Sizes = new double?[] { 100, 1600, null, -5 };
            item.SetTable("T", new[] { "Sizes", "PN" },
                new[] { "(0,1000]", "S" }, new[] { "(1000,$)", "L" }, new[] { "NA", "NA" }, new[] { "ELSE", "X" });

            // Each element is looked up on its own: 100 gives S and 1600 gives L. The null element
            // reaches the NA row, whose NA result comes back as null, and -5 fits no range, so
            // only ELSE is left for it.
            Assert.Equal(new[] { "S", "L", null, "X" }, item.QueryTableDoWhile3D("T", "PN"));
            item.Sizes = new double?[0];
            Assert.Null(item.QueryTableDoWhile3D("T", "PN"));
        }

        [Fact]
        public void NumberCellsMatchListsRangesStepsAndReferences()
        {
            var item = Item();
            Assert.True(Matches(item, "Width", "800,1200"));
            Assert.False(Matches(item, "Width", "800,1000"));
            Assert.True(Matches(item, "Width", "[1200,1500)"));
            Assert.False(Matches(item, "Width", "(1200,1500]"));
            Assert.True(Matches(item, "Width", "($,1200]"));
            Assert.True(Matches(item, "Width", "($,$)"));
            // A /step needs a whole number of steps above the lower bound: 200 is two steps of 100
            // but not a multiple of 300.
            Assert.True(Matches(item, "Width", "[1000,2000]/100"));
            Assert.False(Matches(item, "Width", "[1000,2000]/300"));
            Assert.True(Matches(item, "Width", "(1000,$)/100"));
            Assert.True(Matches(item, "Height", "@Height"));
            // The @ bounds give (1200,2100], so Width sits on the open end and fails while Height
            // passes.
            Assert.False(Matches(item, "Width", "(@Width,@Height]"));
            Assert.True(Matches(item, "Height", "(@Width,@Height]"));
            Assert.False(Matches(item, "Width", "TEXT"));
        }

        [Fact]
        public void TheAnd2MarkerMatchesAScalarThatEqualsNoItemAndLiesInNoRange()
        {
            var item = Item();
            // != negates the whole list: 1200 is neither 800 nor above 1500, but it is above 1000.
            Assert.True(Matches(item, "Width", "!=800,(1500,$)"));
            Assert.False(Matches(item, "Width", "!=800,(1000,$)"));
            Assert.True(Matches(item, "Finish", "!=MIRROR,HAIRLINE"));
            Assert.False(Matches(item, "Finish", "!=MIRROR,PAINT"));
            Assert.False(Matches(item, "Fire", "!=Y"));
        }

        [Fact]
        public void ArrayCellsMatchEveryItemOrWithTheNotMarkerNone()
        {
            var item = Item();
            // For strings each cell item must be among the elements, and with ! none may be. A
            // range over Sizes needs only one element, 1600, inside it.
            Assert.True(Matches(item, "Options", "A,C"));
            Assert.False(Matches(item, "Options", "A,D"));
            Assert.True(Matches(item, "Options", "!D,E"));
            Assert.False(Matches(item, "Options", "!C"));
            Assert.True(Matches(item, "Sizes", "(1000,$)"));
            Assert.False(Matches(item, "Sizes", "(2000,$)"));
            Assert.True(Matches(item, "Sizes", "!(2000,$)"));
            Assert.True(Matches(item, "Flags", "YES"));
            Assert.False(Matches(item, "Flags", "NO"));
            Assert.False(Matches(item, "Flags", "!Y"));
            // With true and false, Y alone fails and Y,N passes, so for bools every element needs
            // a matching cell item.
            item.Flags = new bool?[] { true, false };
            Assert.False(Matches(item, "Flags", "Y"));
            Assert.True(Matches(item, "Flags", "Y,N"));
        }

        [Fact]
        public void NaMatchesOnlyAnEmptyPropertyAndElseAsksTheRangeMethod()
        {
            var item = Item();
            item.Finish = null;
            Assert.True(Matches(item, "Finish", "NA"));
            Assert.False(Matches(item, "Finish", "PAINT"));
            Assert.True(Matches(item, "Finish", "ALL"));
            // ELSE defers to IsWidthInRange, which accepts 0 to 3000. For arrays it defers to
            // IsFlagsInRange for each element.
            Assert.True(Matches(item, "Width", "ELSE"));
            item.Width = 5000;
            Assert.False(Matches(item, "Width", "ELSE"));
            Assert.True(Matches(item, "Flags", "ELSE"));
            item.Flags = new bool?[] { true, false };
            Assert.False(Matches(item, "Flags", "ELSE"));
            item.SetTable("T", new[] { "Width", "PN" }, new[] { "ELSE", "hit" });
            Assert.Equal("hit", item.QueryTable("T", "PN", "V:1200>Width"));
            Assert.Null(item.QueryTable("T", "PN", "V:5000>Width"));
        }

        [Fact]
        public void ColumnMappingReadsAnotherPropertyOrAFixedText()
        {
            var item = Item();
            item.SetTable("T", new[] { "Size", "Kind", "PN" },
                new[] { "(0,2000]", "DOOR", "small" }, new[] { "(2000,$)", "DOOR", "large" }, new[] { "ANY", "WALL", "wall" });

            // Height>Size reads Height 2100 into the Size column and V:DOOR>Kind fixes Kind, so
            // (2000,$) picks large.
            Assert.Equal("large", item.QueryTable("T", "PN", "Height>Size,V:DOOR>Kind"));
            Assert.Equal("wall", item.QueryTable("T", "PN", "Width>Size,V:WALL>Kind"));
            Assert.Null(item.QueryTable("T", "PN", "Width>Size,V:ROOF>Kind"));
            Assert.Null(item.QueryTable("MISSING", "PN"));
        }
    }
}
