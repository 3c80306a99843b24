/*
 * Tests BomBase and BomItem as reached through TestRunItem's Bom and TempBom. Items are created
 * with NewBomItem, given part data, and then added. ComputePartNumber builds the final part number
 * and records why an item is non-standard. SetStandard stores reasons keyed by name on items and
 * by value on the bom. Further tests cover value checks on the bom, copying temporary items once
 * per batch, summing sub-part weights and a guarded value setter. Reasons are checked through
 * HasReason and compared against CRunItemBase constants.
 */
using System;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.RunItemBase;
using Xunit;

namespace RunItemBase.Tests
{
    public class BomTests
    {
        [Fact]
        public void ABomCollectsItemsWithTheirPartNumbersDrawingsAndMaterials()
        {
            // The stub knows only "P-1A", so the DWG-1 assertion expects the drawing lookup to use
            // part number plus PN, while the stored part number ends as "P-1-S" with the material
            // appended.
            var runItem = new TestRunItem { GetDrawingNo = partNo => partNo == "P-1A" ? "DWG-1" : null };
            BomBase bom = runItem.Bom;

            BomItem first = bom.NewBomItem();
            first.PartNumber = "P-1";
            first.PN = "A";
            first.Material = "-S";
            Assert.True(first.ComputePartNumber());
            bom.AddBomItem(first);

            BomItem second = bom.NewBomItem();
            second.PartNumber = "P-2";
            // ChildSuff is set after the first item is added, so only the second item is expected
            // to take "-C" as its material.
            bom.ChildSuff = "-C";
            bom.AddBomItem(second);
            bom.AddFMItem(new FMItem { ID = "1" });
            bom.AddToTableParamListContainer("T", "k", "v");
            // The second item's defaults pass the value checks: its Qty is expected to be 1 and
            // the bom stays standard.
            bom.CheckValueUnstandard(second);

            Assert.Equal(new[] { "P-1-S", "P-2" }, bom.Bom.Select(o => o.PartNumber));
            Assert.Equal("DWG-1", first.DrawingNumber);
            Assert.Equal(1, second.Qty);
            Assert.Equal("-C", second.Material);
            Assert.Single(bom.FMItem);
            Assert.Equal("v", bom.TableParamListContainer["T"]["k"]);
            Assert.True(bom.IsStandard);
            Assert.True(first.IsStandard);
        }

        [Fact]
        public void ComputePartNumberMarksQuantityPnAndDrawingFaults()
        {
            var runItem = new TestRunItem { GetDrawingNo = partNo => null };
            BomItem qty = runItem.Bom.NewBomItem();
            // A Qty of -9999 makes ComputePartNumber fail, reset Qty to 0 and record the "qt = _"
            // reason.
            qty.Qty = -9999;
            Assert.False(qty.ComputePartNumber());
            Assert.Equal(0, qty.Qty);
            Assert.True(qty.UnstandardReasons.HasReason("qt = _", CRunItemBase.QT_IS__));

            BomItem pn = runItem.Bom.NewBomItem();
            pn.PN = "_";
            Assert.False(pn.ComputePartNumber());
            Assert.True(pn.UnstandardReasons.HasReason("pn = _", CRunItemBase.PN_IS__));

            BomItem drawing = runItem.Bom.NewBomItem();
            drawing.PartNumber = "P-9";
            // A missing drawing does not fail the call; it only marks the item non-standard with
            // DRAWING_NOT_MATCH.
            Assert.True(drawing.ComputePartNumber());
            Assert.False(drawing.IsStandard);
            Assert.True(drawing.UnstandardReasons.HasReason("FindDrawingNo", CRunItemBase.DRAWING_NOT_MATCH));

            BomItem noMatch = runItem.Bom.NewBomItem();
            // A trailing "_" depends on the existing reason. With NoMatch the part number is
            // cleared; with another reason only the underscore is removed. Both calls return
            // false, and passing true makes the second return true.
            noMatch.PartNumber = "P-7_";
            noMatch.SetStandard(false, "T1", BomTableComputeResult.NoMatch);
            Assert.False(noMatch.ComputePartNumber());
            Assert.Equal("", noMatch.PartNumber);

            BomItem other = runItem.Bom.NewBomItem();
            other.PartNumber = "P-7_";
            other.SetStandard(false, "T1", CRunItemBase.RUNINGEXCEPTION);
            Assert.False(other.ComputePartNumber());
            Assert.Equal("P-7", other.PartNumber);
            Assert.True(other.ComputePartNumber(true));
        }

        [Fact]
        public void SetStandardKeepsOneReasonForEachKeyWithItsArguments()
        {
            var bomItem = new TestRunItem().Bom.NewBomItem();
            // The repeated "a" keeps the first entry and its empty Args. The call with 0,"x","y"
            // is expected to store only x and y. The standard (true) call for "d" adds nothing.
            bomItem.SetStandard(false, "a", 1);
            bomItem.SetStandard(false, "a", 1, "again");
            bomItem.SetStandard(false, "b", 1, 0, "x", "y");
            bomItem.SetStandard(false, "c", 1, "p", "q");
            bomItem.SetStandard(true, "d", 1);

            Assert.Equal(new[] { "a", "b", "c" }, bomItem.UnstandardReasons.Select(o => o.Name));
            Assert.Empty(bomItem.UnstandardReasons[0].Args);
            Assert.Equal(new[] { "x", "y" }, bomItem.UnstandardReasons[1].Args);
            Assert.Equal(new[] { "p", "q" }, bomItem.UnstandardReasons[2].Args);

            var bom = new TestRunItem().Bom;
            // Bom-level reasons are keyed by value, so the repeated value is kept once.
            bom.SetStandard(false, 5100);
            bom.SetStandard(false, 5100, "again");
            Assert.Single(bom.UnStandardReasons);
        }

        [Fact]
        public void CheckValueUnstandardMarksQuantitySizeAndWeight()
        {
            var bom = new TestRunItem().Bom;
            BomItem bomItem = bom.NewBomItem();
            bomItem.Qty = 0;
            // Qty 0, T_ -1, and weight 50 against a check that accepts only weights below 40:
            // three reasons are expected, in this order.
            bom.T_ = -1;
            bom.Weight = 50;
            bom.CheckWeihtRangeFuc = weight => weight < 40;
            bom.CheckValueUnstandard(bomItem);

            Assert.False(bom.IsStandard);
            Assert.Equal(new[] { CRunItemBase.QT_ZERO_MINUS, CRunItemBase.VALUE_ZERO_MINUS, CRunItemBase.WEIGHT_NOT_INRANGE },
                bom.UnStandardReasons.Select(o => o.Value));
        }

        [Fact]
        public void CopyTempBomClonesTheTemporaryItemsForEachBatch()
        {
            var runItem = new TestRunItem();
            // The temporary item carries a batch name, an Items entry and a reason, so the copy's
            // independence can be checked for each.
            BomItem temp = runItem.TempBom.NewBomItem();
            temp.PartNumber = "T-1";
            temp.BatchParaName = "B";
            temp.Items["k"] = "v";
            temp.SetStandard(false, "key", 7);
            runItem.TempBom.AddBomItem(temp);
            runItem.Bom.ChildSuff = "-G";

            // Two batches make two copies named "B,0" and "B,1" and empty TempBom. Only the copies
            // get Bom.ChildSuff; Items and reasons are separate objects with the same content.
            runItem.CopyBatch(2);

            Assert.Empty(runItem.TempBom.Bom);
            Assert.Equal(new[] { "B,0", "B,1" }, runItem.Bom.Bom.Select(o => o.BatchParaName));
            Assert.All(runItem.Bom.Bom, o => Assert.Equal("T-1", o.PartNumber));
            Assert.All(runItem.Bom.Bom, o => Assert.Equal("-G", o.Material));
            Assert.Null(temp.Material);
            Assert.NotSame(temp.Items, runItem.Bom.Bom[0].Items);
            Assert.Equal("v", runItem.Bom.Bom[1].Items["k"]);
            Assert.NotSame(temp.UnstandardReasons, runItem.Bom.Bom[0].UnstandardReasons);
            Assert.True(runItem.Bom.Bom[0].UnstandardReasons.HasReason("key", 7));
        }

        [Fact]
        public void GetWeightFromSubPartSumsTheNamedItemsWithAPositiveQuantity()
        {
            var runItem = new TestRunItem();
            for (int id = 1; id <= 3; id++)
            {
                BomItem bomItem = runItem.Bom.NewBomItem();
                bomItem.ID = id;
                bomItem.Weight = 10 * id;
                // Weights are 10, 20 and 30 with quantities 2, 2 and 0.
                bomItem.Qty = id == 3 ? 0 : 2;
                runItem.Bom.AddBomItem(bomItem);
            }

            // 60 = 10×2 + 20×2; item 3 adds nothing because its quantity is 0. With no ids the sum
            // is 0.
            Assert.Equal(60, runItem.GetWeightFromSubPart(1, 2, 3));
            Assert.Equal(0, runItem.GetWeightFromSubPart());
        }

        [Fact]
        public void SetBomItemValueAssignsTheFormulaUnlessItReadsANonStandardParameter()
        {
            var runItem = new TestRunItem();
            BomItem bomItem = runItem.Bom.NewBomItem();
            double? left = null;

            // Without a parameter name the value is assigned and the item stays standard.
            runItem.SetValue(bomItem, ref left, 12.5);
            Assert.Equal(12.5, left);
            Assert.True(bomItem.IsStandard);

            // Naming "Width" leaves left at 12.5 and records the "Left: Width" reason.
            // UnstandredPara is expected to stay empty.
            runItem.SetValue(bomItem, ref left, 99, "Width");
            Assert.Equal(12.5, left);
            Assert.False(bomItem.IsStandard);
            Assert.True(bomItem.UnstandardReasons.HasReason("Left: Width", CRunItemBase.USE_UNSTANDARD_PARAMTER));
            Assert.Empty(runItem.UnstandredPara);
        }
    }
}
