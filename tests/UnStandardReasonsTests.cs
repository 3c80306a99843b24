/*
 * Tests the list of nonstandard reasons: XML and JSON round trips, readable descriptions, a text
 * for every reason code, list operations, and SetUnStandard on a run item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.RunItemBase;
using Newtonsoft.Json;
using Xunit;

namespace RunItemBase.Tests
{
    public class UnStandardReasonsTests
    {
        [Fact]
        public void ReasonsGoToXmlAndJsonAndBackAndAreDescribedWithTheirArguments()
        {
            var reasons = new UnStandardReasons();
            reasons.Add("Door", CRunItemBase.DIFFERENTLIST, "P-1", "");
            reasons.Add("Frame", CRunItemBase.PARTPROPISNULL, "P-2", "Color");
            // A null name comes back as an empty string after the round trip.
            reasons.Add(null, CRunItemBase.UNSTANDARD_CHECKLIMITATION);

            string xml = reasons.GetXMLString();
            // The JSON is made from the same XML, so CoverXmlTorReasons must read both forms into
            // equal lists.
            string json = JsonConvert.SerializeXNode(XElement.Parse(xml));

            foreach (string text in new[] { xml, json })
            {
                UnStandardReasons back = UnStandardReasons.CoverXmlTorReasons(text);
                Assert.Equal(new[] { "Door", "Frame", "" }, back.Select(o => o.Name));
                // These numbers pin the values of the three reason constants used above.
                Assert.Equal(new[] { 6500, 5850, -100 }, back.Select(o => o.Value));
                Assert.Equal(new[] { "P-2", "Color" }, back[1].Args);
            }

            Assert.Equal(new[]
            {
                new KeyValuePair<string, string>("Door", "出厂件号 P-1 装箱转换后出现不同List值"),
                new KeyValuePair<string, string>("Frame", "件号P-2中的关键属性\"Color\"为空"),
                new KeyValuePair<string, string>("", "因LIMITATION条件满足而非标"),
            }, UnStandardReasons.GetReaon(xml));
            // Text that is neither XML nor JSON, or XML with another root, gives an empty list,
            // and GetReaon on null gives none.
            Assert.Empty(UnStandardReasons.CoverXmlTorReasons("not xml nor json"));
            Assert.Empty(UnStandardReasons.CoverXmlTorReasons("<Other />"));
            Assert.Empty(UnStandardReasons.GetReaon(null));
        }

        [Fact]
        public void EveryReasonCodeHasAText()
        {
            // Public const int fields of CRunItemBase are taken as the reason codes; IsLiteral
            // selects the constants.
            var codes = typeof(CRunItemBase).GetFields()
                .Where(o => o.IsLiteral && o.FieldType == typeof(int))
                .Select(o => (int)o.GetValue(null));

            Assert.All(codes, code => Assert.False(string.IsNullOrEmpty(CRunItemBase.GetUnStandardDescription(code.ToString())), code.ToString()));
            Assert.Equal("", CRunItemBase.GetUnStandardDescription("12345"));
            // A known code gives its text followed by a line break; an unknown one gives the code
            // back unchanged.
            Assert.Equal("重量不在范围内" + Environment.NewLine, CRunItemBase.GetAttributeDesc("6400"));
            Assert.Equal("12345", CRunItemBase.GetAttributeDesc("12345"));
        }

        [Fact]
        public void ReasonListRules()
        {
            var reasons = new UnStandardReasons();
            reasons.Add("a", -200);
            reasons.Add("b", 1);
            // The pairs become one argument, "Width = 9000;Height = 1;", on the existing -200
            // reason, since the names stay a and b.
            reasons.SetNotInRange(new Dictionary<string, string> { { "Width", "9000" }, { "Height", "1" } });
            reasons.SetReasonArgs(1, "x");

            Assert.True(reasons.HasReason(-200));
            Assert.False(reasons.HasReason("b", -200));
            Assert.Equal(new[] { "Width = 9000;Height = 1;" }, reasons.GetReason(-200).Args);
            Assert.Equal(new[] { "x" }, reasons.GetReason("b", 1).Args);
            Assert.Null(reasons.GetReason("a", 1));

            // Clone is deep: renaming the copy and changing its arguments leave the original
            // alone.
            var copy = (UnStandardReasons)reasons.Clone();
            copy.SetName("child");
            copy[0].Args.Add("changed");
            Assert.Equal(new[] { "a", "b" }, reasons.Select(o => o.Name));
            Assert.Single(reasons[0].Args);

            // Merge appends the copy's reasons under the new name.
            reasons.Merge("merged", copy);
            reasons.RemoveForName("a");
            Assert.Equal(new[] { "b", "merged", "merged" }, reasons.Select(o => o.Name));
        }

        [Fact]
        public void SetUnStandardMarksTheBomAndTellsTheHost()
        {
            var runItem = new TestRunItem();
            var told = new List<string>();
            runItem.AddNonstandardTaskItemEvent += (reason, remark) => told.Add(reason + " " + remark);

            // SetUnStandard returns null, marks the BOM, and raises AddNonstandardTaskItemEvent
            // with reason code -900 and the text.
            Assert.Null(runItem.SetUnStandard("door too wide"));

            Assert.False(runItem.Bom.IsStandard);
            Assert.Equal(new[] { "door too wide" }, runItem.Bom.UnStandardReasons.GetReason(CRunItemBase.UNSTANDARD_SETUNSTANDARD).Args);
            Assert.Equal(new[] { "-900 door too wide" }, told);
        }
    }
}
