/*
 * Tests how TestRunItem reaches its host and its inputs. Host calls go through
 * CommonFunctionHandler, which receives a function id and an argument array. Errors thrown by
 * formulas are caught and raised through RuntimeErrorEvent. Text written into lists is converted
 * to the types of matching run-item properties. Input parameters count as missing when empty or
 * "NA", unless a global flag is set. CheckRange raises NotificationRangeEvent and records the
 * value in NotInRangeDic. Yes/no text properties are checked against their bool counterparts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Core;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using Xunit;

namespace RunItemBase.Tests
{
    public class HostFunctionTests
    {
        [Fact]
        public void HostFunctionsGoThroughTheHandlerTheHostSets()
        {
            var item = new TestRunItem { PartNumber = "P-1" };
            // With no handler set, host calls return null instead of failing.
            Assert.Null(item.GetOriginalProperty(2001));

            var calls = new List<string>();
            // Dispatches on the id: GetOriginalProperty passes the part number and the property
            // id, and SetApvpPartNo passes the item itself third. Any other call passes a
            // dictionary, and only the global-parameter id returns its count.
            item.CommonFunctionHandler = (id, args) =>
            {
                if (id == FunctionId.GetOriginalProperty) return args[0] + "/" + args[1];
                if (id == FunctionId.SetApvpPartNo) return args[2] == item ? "set " + args[0] + "=" + args[1] : null;
                var globals = (IDictionary<string, string>)args[0];
                calls.AddRange(globals.Select(o => o.Key + "=" + o.Value));
                return id == XTraceCore.LANGUAGE_PACKAGE_VALUE_TO_GLOBAL_FUNCTION ? globals.Count : -1;
            };

            Assert.Equal("P-1/2001", item.GetOriginalProperty(2001));
            Assert.Equal("set 3=AP-9", item.SetApvpPartNo(3, "AP-9"));

            // ListNew(0, …) is followed by deleting row 1, so the list starts with no rows before
            // the three additions.
            EpdList globalList = item.ListNew(0, "Name,VALUE,KEY");
            item.ListDeleteRow(globalList, 1);
            item.ListAddRow(globalList, "Name,VALUE,KEY", new object[] { "x", 2.50, "SPEED" });
            item.ListAddRow(globalList, "Name,VALUE,KEY", new object[] { "y", 1.0, "NA" });
            item.ListAddRow(globalList, "Name,VALUE,KEY", new object[] { "z", null, "LOAD" });
            // The "NA" key is skipped, 2.50 is written as "2.5" and null as "", giving two entries
            // and the return value 2.
            Assert.Equal(2, item.SetGlobalParaByList(globalList));
            Assert.Equal(new[] { "SPEED=2.5", "LOAD=" }, calls);
        }

        [Fact]
        public void FormulaErrorsAreReportedThroughTheRuntimeErrorEvent()
        {
            var item = new TestRunItem();
            var errors = new List<string>();
            item.RuntimeErrorEvent += (sender, e) => errors.Add(e.Message);
            EpdList list = item.ListNew(2, "Code");
            // Only row 2 throws. ListFind and ListCount each log one error and treat that row as
            // not matching, and ListFindSingleValue logs one error per row: 1+1+2 = 4.
            Func<object, int, bool> failing = (row, i) => { if (i == 2) throw new InvalidOperationException("bad formula"); return true; };

            Assert.Single(item.ListFind(list, failing));
            Assert.Equal(1, item.ListCount(list, failing));
            Assert.Null(item.ListFindSingleValue(list, (row, i) => { throw new InvalidOperationException("bad formula"); }, "Code"));

            Assert.Equal(4, errors.Count);
            Assert.All(errors, o => Assert.Contains("bad formula", o));
        }

        [Fact]
        public void ListValuesAreConvertedToTheTypesOfTheRunItemProperties()
        {
            var item = new TestRunItem();
            EpdList list = item.ListNew(2, "Width,Fire,Sizes,Flags,Finish");

            // Width becomes a number, "是" is read as true, "1,NA,3" becomes double?[] with null
            // for NA, "Y,N" becomes bool?[], and Finish stays text.
            item.ListSetValueToRow(list, 1, new[] { " 1.5 ", "是", "1,NA,3", "Y,N", "x" });
            // Unparseable text, empty text and "NA" all become null.
            item.ListSetValueToRow(list, 2, new[] { "wide", "maybe", "", "NA", "NA" });

            Assert.Equal(new object[] { 1.5, true, new double?[] { 1, null, 3 }, new bool?[] { true, false }, "x" }, list[0].Values);
            Assert.Equal(new object[] { null, null, null, null, null }, list[1].Values);
            // The stored 1.5 is compared with "1.50" by value and found in row 1.
            Assert.Equal(1, item.ListIsExist(list, "Width", "1.50"));
        }

        [Fact]
        public void InputParameterChecksReadTheInputAndTheGlobalFlags()
        {
            var item = new TestRunItem();
            item.SetInputParameter(new Dictionary<string, string>
            {
                { "Width", "1200" }, { "Empty", "" }, { "NA", "NA" }, { "D3", "NA,NA" }, { "Commas", ",," }, { "Global", "NA" },
            });
            // Once this flag is set, the "NA" value of Global counts as input.
            item.GlobalParamFlags["Global"] = "813";

            Assert.False(item.IsNotInputParameter("Width"));
            Assert.True(item.IsNotInputParameter("Missing"));
            // Empty text, "NA", a list of only NA, and bare commas all count as not entered.
            Assert.All(new[] { "Empty", "NA", "D3", "Commas" }, o => Assert.True(item.IsNotInputParameter(o), o));
            Assert.False(item.IsNotInputParameter("Global"));

            var notified = new List<string>();
            item.NotificationRangeEvent += (name, value) => notified.Add(name + "=" + value);
            // The test item reports 9000 for Width as out of range, through both the event and
            // NotInRangeDic.
            item.CheckRange("Width", "9000");
            Assert.Equal(new[] { "Width=9000" }, notified);
            Assert.Equal("9000", item.NotInRangeDic["Width"]);

            // Each of these texts, Chinese "否" included, reads as false; "Y" reads as true.
            // EngineeringDrawing maps to "YES" and back from "NO".
            Assert.All(new[] { "", "N", "no", "False", "0", "否" }, o => { item.RelevanceModelEx = o; Assert.False(item.RelevanceModel, o); });
            item.RelevanceModelEx = "Y";
            Assert.True(item.RelevanceModel);
            item.EngineeringDrawing = true;
            Assert.Equal("YES", item.EngineeringDrawingEx);
            item.EngineeringDrawingEx = "NO";
            Assert.False(item.EngineeringDrawing);
        }
    }
}
