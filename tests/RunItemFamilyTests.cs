/*
 * Runs each family listed in Families through Excute, using minimal subclasses whose selection
 * hook is the shared Pick helper. Pick adds one BOM item numbered "P-" plus the item's type, so
 * the BOM shows both that the hook ran and which family it ran for. Families pairs a factory with
 * the type each subclass must report. LimitedFamilies lists the subclasses whose CheckLimitation
 * returns the settable Limit flag through ILimited. The tests check the filled BOM for each
 * family, a failed limitation and IgnoreLimitCheck, the VTSS handlers and the BEAM relevance flag.
 */
using System;
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Business.RunItemBase;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using Xunit;

namespace RunItemBase.Tests
{
    /// <summary>
    /// Lets one limitation test switch CheckLimitation on for any family that implements it; each
    /// implementer here returns Limit from its CheckLimitation override.
    /// </summary>
    public interface ILimited
    {
        bool Limit { get; set; }
    }

    /// <summary>
    /// The remaining overrides are empty or return null; only the selection hook does work, and it
    /// calls Pick.
    /// </summary>
    public class Fm : FMRunItem { public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class Fmx : FMXRunItem { public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class PbOds : PBODSRunItem { public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class CPrice : CPriceRunItem { public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class Pms : PMSRunItem, ILimited { public bool Limit { get; set; } public override bool CheckLimitation() { return Limit; } public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class EBom : EBomRunItem, ILimited { public bool Limit { get; set; } public override bool CheckLimitation() { return Limit; } public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class Scs : SCSRunItem, ILimited { public bool Limit { get; set; } public override bool CheckLimitation() { return Limit; } public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class Part : PartRunItem { public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class EaPart : EAPartRunItem { public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class Beam : BEAMRunItem { public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class Routing : RoutingRunItem { public override void SelectSubPart() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    /// <summary>
    /// Here Pick sits in ComputeInternalParameter, which is the override the Excute test relies on
    /// for this family.
    /// </summary>
    public class Calc : CalculationODSRun { public override void ComputeInternalParameter() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } }
    /// <summary>
    /// The BOM families put Pick in SelPartInfo and leave ComputeInternalParameter empty.
    /// </summary>
    public class MBom : MBomRunItem { public override void ComputeInternalParameter() { } public override void SelPartInfo() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }
    public class PBom : PBomRunItem { public override void ComputeInternalParameter() { } public override void SelPartInfo() { RunItemFamilyTests.Pick(this); } public override void SetInputParameter(Dictionary<string, string> input) { } public override Dictionary<string, string> GetInputParams() { return null; } public override List<DbPropertyInfo> GetOutputPropertyList() { return null; } }

    /// <summary>
    /// Vtss is both limited and the one family that raises the APVP and VTSS handlers after
    /// picking.
    /// </summary>
    public class Vtss : VTSSRunItem, ILimited
    {
        public bool Limit { get; set; }
        public override bool CheckLimitation() { return Limit; }
        /// <summary>
        /// Pick returns the item so that both handlers receive the same item, APVP first; the VTSS
        /// test asserts that order.
        /// </summary>
        public override void SelectSubPart()
        {
            BomItem item = RunItemFamilyTests.Pick(this);
            OnCalApvpHandler(item);
            OnCalVtssHandler(item);
        }
        public override void SetInputParameter(Dictionary<string, string> input) { }
        public override Dictionary<string, string> GetInputParams() { return null; }
        public override List<DbPropertyInfo> GetOutputPropertyList() { return null; }
    }

    public class RunItemFamilyTests
    {
        /// <summary>
        /// The enum value's name becomes the suffix, giving numbers such as P-VTSS. The item is
        /// created on the run item's own BOM and then added to it.
        /// </summary>
        public static BomItem Pick(CRunItemBase item)
        {
            BomItem bomItem = item.Bom.NewBomItem();
            bomItem.PartNumber = "P-" + item.GetItemType();
            item.Bom.AddBomItem(bomItem);
            return bomItem;
        }

        /// <summary>
        /// PbOds and PBom both report PBOM, and TestRunItem reports ODSRun.
        /// </summary>
        public static IEnumerable<object[]> Families()
        {
            // Each factory builds a fresh item for each test case.
            yield return new object[] { (Func<CRunItemBase>)(() => new TestRunItem()), RunItemType.ODSRun };
            yield return new object[] { (Func<CRunItemBase>)(() => new Fm()), RunItemType.FM };
            yield return new object[] { (Func<CRunItemBase>)(() => new Fmx()), RunItemType.FMX };
            yield return new object[] { (Func<CRunItemBase>)(() => new PbOds()), RunItemType.PBOM };
            yield return new object[] { (Func<CRunItemBase>)(() => new CPrice()), RunItemType.CostingItem };
            yield return new object[] { (Func<CRunItemBase>)(() => new Pms()), RunItemType.PMSRunItem };
            yield return new object[] { (Func<CRunItemBase>)(() => new EBom()), RunItemType.EBomRunItem };
            yield return new object[] { (Func<CRunItemBase>)(() => new Scs()), RunItemType.SCS };
            yield return new object[] { (Func<CRunItemBase>)(() => new Vtss()), RunItemType.VTSS };
            yield return new object[] { (Func<CRunItemBase>)(() => new Part()), RunItemType.PartRunItem };
            yield return new object[] { (Func<CRunItemBase>)(() => new EaPart()), RunItemType.EAPartRunItem };
            yield return new object[] { (Func<CRunItemBase>)(() => new Beam()), RunItemType.BEAMRunItem };
            yield return new object[] { (Func<CRunItemBase>)(() => new Routing()), RunItemType.RoutingCard };
            yield return new object[] { (Func<CRunItemBase>)(() => new Calc()), RunItemType.CalculationODSRun };
            yield return new object[] { (Func<CRunItemBase>)(() => new MBom()), RunItemType.MBOM };
            yield return new object[] { (Func<CRunItemBase>)(() => new PBom()), RunItemType.PBOM };
        }

        /// <summary>
        /// Only families with an ILimited subclass appear here, because the test casts to ILimited
        /// to set Limit.
        /// </summary>
        public static IEnumerable<object[]> LimitedFamilies()
        {
            yield return new object[] { (Func<CRunItemBase>)(() => new TestRunItem()) };
            yield return new object[] { (Func<CRunItemBase>)(() => new Pms()) };
            yield return new object[] { (Func<CRunItemBase>)(() => new EBom()) };
            yield return new object[] { (Func<CRunItemBase>)(() => new Scs()) };
            yield return new object[] { (Func<CRunItemBase>)(() => new Vtss()) };
        }

        [Theory]
        [MemberData(nameof(Families))]
        public void ExcuteFillsTheBomOfEachFamily(Func<CRunItemBase> create, RunItemType type)
        {
            CRunItemBase item = create();
            // One Excute call runs the whole pipeline on a fresh item; the assertions then read
            // the BOM through GetResult.
            item.Excute();

            // GetItemType must match the type listed in Families, which also fixes the part number
            // checked below.
            Assert.Equal(type, item.GetItemType());
            BomBase bom = item.GetResult();
            Assert.True(bom.IsStandard);
            Assert.Single(bom.Bom);
            // TestRunItem takes its part number from table T, which is never set here, so the part
            // number is not checked for ODSRun. Single still holds because its SelectSubPart adds
            // an item regardless.
            if (type != RunItemType.ODSRun)
            {
                Assert.Equal("P-" + type, bom.Bom[0].PartNumber);
            }
        }

        [Theory]
        [MemberData(nameof(LimitedFamilies))]
        public void AFailedLimitationMarksTheBomAndStopsUnlessIgnored(Func<CRunItemBase> create)
        {
            CRunItemBase item = create();
            ((ILimited)item).Limit = true;
            // With Limit set, CheckLimitation returns true, so Excute must mark the BOM with the
            // limitation reason and select no part.
            item.Excute();

            Assert.False(item.Bom.IsStandard);
            Assert.True(item.Bom.UnStandardReasons.HasReason(CRunItemBase.UNSTANDARD_CHECKLIMITATION));
            // The BOM is empty because the failed check stops selection before Pick.
            Assert.Empty(item.Bom.Bom);

            // Setting IgnoreLimitCheck lets the same item run again past the check, and the BOM
            // then holds the one picked item.
            item.IgnoreLimitCheck = true;
            item.Excute();
            Assert.Single(item.Bom.Bom);
        }

        [Fact]
        public void VtssRaisesItsApvpAndVtssHandlersAndBeamSetsTheRelevanceModel()
        {
            var vtss = new Vtss();
            var calls = new List<string>();
            // Handlers receive the run item and the BOM item; the list records which handler
            // fired, in what order, and with which part number.
            vtss.CalAPVPHandler += (runItem, bomItem) => calls.Add("APVP " + bomItem.PartNumber);
            vtss.CalVTSSHandler += (runItem, bomItem) => calls.Add("VTSS " + bomItem.PartNumber);
            vtss.Excute();
            Assert.Equal(new[] { "APVP P-VTSS", "VTSS P-VTSS" }, calls);

            var beam = new Beam();
            // RelevanceModel starts false, and Excute on a BEAM item must turn it on.
            Assert.False(beam.RelevanceModel);
            beam.Excute();
            Assert.True(beam.RelevanceModel);
        }
    }
}
