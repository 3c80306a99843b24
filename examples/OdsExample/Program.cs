/*
 * Runs a door panel run item twice from the console and prints what it produced. DoorPanelRunItem
 * reads Width and Finish from the input dictionary, derives a panel count from the width, and adds
 * one BOM item with that quantity. Run attaches a three-row panel table and two host delegates to
 * a fresh instance, then calls SetInputParameter, Excute and GetResult in that order and prints
 * the BOM lines, the standard flag, the non-standard reasons and a filtered table lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.RunItemBase;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace OdsExample
{
    /// <summary>
    /// A run item as generated model code writes it: a door panel scheme.
    /// </summary>
    public class DoorPanelRunItem : ODSRunItem
    {
        public double? Width { get; set; }
        public string Finish { get; set; }
        public double? PanelCount { get; set; }

        public override void SetInputParameter(Dictionary<string, string> input)
        {
            InputParamDic = input;
            // Both keys must be present, because the dictionary indexer throws
            // KeyNotFoundException for a missing one; text that does not parse as an
            // invariant-culture number leaves Width null.
            Width = _Value_To_Number(input["Width"]);
            Finish = input["Finish"];
        }

        public override Dictionary<string, string> GetInputParams()
        {
            return InputParamDic;
        }

        public override List<DbPropertyInfo> GetOutputPropertyList()
        {
            return new List<DbPropertyInfo>();
        }

        public override void ComputeInternalParameter()
        {
            // A null Width compares false and gives one panel; for example 1200 gives 2 and 1000
            // gives 1.
            PanelCount = Width > 1000 ? 2 : 1;
        }

        public override bool CheckLimitation()
        {
            // Null compares false; of the two inputs in Main, 1200 gives false and 2400 gives
            // true.
            return Width > 2000;
        }

        public override void SelectSubPart()
        {
            BomItem item = Bom.NewBomItem();
            item.PartNumber = QueryTable("T_PANEL", "PartNumber");
            item.Qty = PanelCount;
            item.Material = "-" + GetOriginalProperty(2001);
            item.ComputePartNumber();
            Bom.AddBomItem(item);
        }
    }

    public static class Program
    {
        /// <summary>
        /// Pairs each column name with the value at the same index in every row, so a row shorter
        /// than the columns throws IndexOutOfRangeException and extra values are ignored.
        /// </summary>
        private static IList<IList<KeyValuePair<string, string>>> Table(string[] columns, params string[][] rows)
        {
            return rows.Select(r => (IList<KeyValuePair<string, string>>)columns
                .Select((c, i) => new KeyValuePair<string, string>(c, r[i])).ToList()).ToList();
        }

        private static void Run(Dictionary<string, string> input)
        {
            var runItem = new DoorPanelRunItem();
            // Cells use forms that ExpressionParse recognises: ranges such as (0,1000], comma
            // lists such as PAINT,HAIRLINE, and plain text such as ANY.
            runItem.DataDictionary["T_PANEL"] = Table(new[] { "Width", "Finish", "PartNumber" },
                new[] { "(0,1000]", "PAINT,HAIRLINE", "DP-100" },
                new[] { "(1000,$)", "ANY", "DP-200" },
                new[] { "ANY", "MIRROR", "DP-900" });
            runItem.GetDrawingNo = partNo => "DWG-" + partNo;
            runItem.CommonFunctionHandler = (id, args) => id == FunctionId.GetOriginalProperty ? "S304" : null;

            runItem.SetInputParameter(input);
            runItem.Excute();
            BomBase bom = runItem.GetResult();

            Console.WriteLine("Input: " + string.Join(", ", input.Select(o => o.Key + "=" + o.Value)));
            foreach (BomItem item in bom.Bom)
            {
                Console.WriteLine("  BOM item {0}  drawing {1}  qty {2}", item.PartNumber, item.DrawingNumber, item.Qty);
            }
            Console.WriteLine("  standard: " + bom.IsStandard);
            foreach (var reason in UnStandardReasons.GetReaon(bom.UnStandardReasons.GetXMLString()))
            {
                Console.WriteLine("  non-standard: " + reason.Value);
            }
            EpdList panels = runItem.ListGetTable("T_PANEL");
            // The cast throws if a Finish cell holds a non-string value, and the match is an
            // exact, case-sensitive comparison with ANY.
            Console.WriteLine("  panels for any finish: " + string.Join(",", runItem.ListFind(panels, (row, i) => (string)((DynamicModel)row)["Finish"] == "ANY")
                .Select(o => o["PartNumber"])));
        }

        public static void Main()
        {
            Run(new Dictionary<string, string> { { "Width", "1200" }, { "Finish", "PAINT" } });
            Run(new Dictionary<string, string> { { "Width", "2400" }, { "Finish", "PAINT" } });
        }
    }
}
