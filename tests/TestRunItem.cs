/*
 * A concrete ODS run item for the tests. It has typed properties for tables to match, ELSE range
 * methods, a Limit switch for CheckLimitation, and public wrappers around protected base members.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.RunItemBase;

namespace RunItemBase.Tests
{
    /// <summary>
    /// A run item as generated model code writes it, with one property of each kind that the tables match.
    /// </summary>
    public class TestRunItem : ODSRunItem, ILimited
    {
        public string Finish { get; set; }
        public double? Width { get; set; }
        public double? Height { get; set; }
        public bool? Fire { get; set; }
        public string[] Options { get; set; }
        public double?[] Sizes { get; set; }
        public bool?[] Flags { get; set; }

        public bool Limit { get; set; }
        public string SelectedPart;

        /// <summary>
        /// ELSE cells on Width follow this range, so 5000 fails. A null width compares false, so
        /// the result is never null.
        /// </summary>
        public bool? IsWidthInRange(double? width)
        {
            return width >= 0 && width <= 3000;
        }

        public bool? IsFlagsInRange(bool? flag)
        {
            // Each Flags element is checked here, so a false element fails an ELSE cell.
            return flag == true;
        }

        public override void SetInputParameter(Dictionary<string, string> input)
        {
            InputParamDic = input;
            // A missing Width key passes null to the conversion.
            Width = _Value_To_Number(input.ContainsKey("Width") ? input["Width"] : null);
        }

        public override Dictionary<string, string> GetInputParams()
        {
            return InputParamDic;
        }

        public override List<DbPropertyInfo> GetOutputPropertyList()
        {
            return new List<DbPropertyInfo>();
        }

        public override bool CheckLimitation()
        {
            return Limit;
        }

        public override void SelectSubPart()
        {
            BomItem item = Bom.NewBomItem();
            // Reads column PN of table T, and SelectedPart keeps the result for inspection.
            item.PartNumber = SelectedPart = QueryTable("T", "PN");
            Bom.AddBomItem(item);
        }

        public void CheckRange(string name, string value)
        {
            NotifyNotInRange(name, value);
        }

        public void CopyBatch(double? batch)
        {
            CopyTempBom(batch);
        }

        public void SetValue(BomItem bomItem, ref double? left, double? right, params string[] unstandardParas)
        {
            // The lambda records the unstandard parameter names and then supplies right as the
            // value.
            SetBomItemValue(bomItem, ref left, () => { UnstandredPara.AddRange(unstandardParas); return right; }, "Left");
        }

        /// <summary>
        /// A design table: the first row names the columns.
        /// </summary>
        public void SetTable(string name, params string[][] rows)
        {
            // Each data row is paired with the header by index, so a row shorter than the header
            // throws. An existing table under the same name is replaced.
            DataDictionary[name] = rows.Skip(1).Select(r => (IList<KeyValuePair<string, string>>)rows[0]
                .Select((c, i) => new KeyValuePair<string, string>(c, r[i])).ToList()).ToList();
        }
    }
}
