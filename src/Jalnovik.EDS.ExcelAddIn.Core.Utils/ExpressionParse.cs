/*
 * Splits a decision-table condition into items and classifies each one. ParseItemType strips a
 * leading compute marker and reports its compute type, ParseCommaExpr splits the rest on commas
 * outside brackets, and ParseItem sorts each item into number, range, stepped range or other text.
 * The checks use anchored regular expressions built from shared pattern pieces, and the class
 * keeps no per-instance state.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    /// <summary>
    /// 条件项的计算方式，由条件开头的标记决定
    /// </summary>
    public enum CommaExpressItemComputeType
    {
        /// <summary>无标记：等于其中一项或在其中一个区间内</summary>
        OR = 0,
        /// <summary>&amp;：数组的值包含每一项</summary>
        AND,
        /// <summary>!=：不等于任何一项且不在任何区间内</summary>
        AND2,
        /// <summary>!：数组的值不包含任何一项</summary>
        NOT,
        /// <summary>~</summary>
        MustInto,
    }

    /// <summary>
    /// 条件项的种类
    /// </summary>
    public enum CommaExpressItemType
    {
        /// <summary>数字或@属性引用</summary>
        Number,
        /// <summary>区间 (a,b) (a,b] [a,b) [a,b]，$ 表示无界</summary>
        Range,
        /// <summary>区间加步长 [a,b]/s</summary>
        Step,
        /// <summary>其他文本</summary>
        Other,
    }

    /// <summary>
    /// 决策表条件的解析
    /// </summary>
    public class ExpressionParse
    {
        /// <summary>
        /// A signed decimal with optional fraction and exponent: 12, -3., .5 and 1e3 all match, but
        /// 1,000 does not.
        /// </summary>
        private const string NumberPattern = @"[+-]?(\d+(\.\d*)?|\.\d+)([eE][+-]?\d+)?";
        private const string OperandPattern = "(" + NumberPattern + @"|@\w+)";
        private const string BoundPattern = "(" + OperandPattern + @"|\$)";
        /// <summary>
        /// Either bracket may open or close a range, and nothing checks that the lower bound is
        /// below the upper, so (0,1000] and [5,1) both match.
        /// </summary>
        private const string RangePattern = @"[\(\[]" + BoundPattern + "," + BoundPattern + @"[\)\]]";

        private static readonly Regex NumberRegex = new Regex("^" + OperandPattern + "$");
        private static readonly Regex RangeRegex = new Regex("^" + RangePattern + "$");
        private static readonly Regex StepRegex = new Regex("^" + RangePattern + "/" + OperandPattern + "$");

        /// <summary>
        /// Order matters: != is tried before ! because ! is its prefix; reversed, !=5 would be read
        /// as NOT with the remainder =5.
        /// </summary>
        private static readonly KeyValuePair<string, CommaExpressItemComputeType>[] Markers =
        {
            new KeyValuePair<string, CommaExpressItemComputeType>("!=", CommaExpressItemComputeType.AND2),
            new KeyValuePair<string, CommaExpressItemComputeType>("!", CommaExpressItemComputeType.NOT),
            new KeyValuePair<string, CommaExpressItemComputeType>("&", CommaExpressItemComputeType.AND),
            new KeyValuePair<string, CommaExpressItemComputeType>("~", CommaExpressItemComputeType.MustInto),
        };

        /// <summary>
        /// 去掉开头的计算方式标记并设置 type；没有标记时原样返回
        /// </summary>
        public string ParseItemType(string text, ref CommaExpressItemComputeType type)
        {
            if (text == null)
            {
                return null;
            }
            foreach (var marker in Markers)
            {
                // Only a marker at the very first character counts, so leading spaces hide it, and
                // only the first match is stripped.
                if (text.StartsWith(marker.Key))
                {
                    type = marker.Value;
                    return text.Substring(marker.Key.Length).TrimStart();
                }
            }
            return text;
        }

        /// <summary>
        /// 按逗号拆分条件项，区间中的逗号不拆分
        /// </summary>
        public IList<string> ParseCommaExpr(string text)
        {
            var items = new List<string>();
            if (text == null)
            {
                return items;
            }
            var current = new StringBuilder();
            int depth = 0;
            foreach (char c in text)
            {
                // Brackets of either kind only count nesting depth and need not pair up; a stray
                // closing bracket at depth zero is kept as text without making depth negative.
                if (c == '(' || c == '[')
                {
                    depth++;
                }
                else if ((c == ')' || c == ']') && depth > 0)
                {
                    depth--;
                }

                // Example: "PAINT, (0,10], 5" yields PAINT, (0,10] and 5; an unclosed bracket
                // stops all later splitting.
                if (c == ',' && depth == 0)
                {
                    AddItem(items, current);
                }
                else
                {
                    current.Append(c);
                }
            }
            // Flushes the last item; empty pieces, such as those from a,,b or a trailing comma,
            // are dropped by AddItem.
            AddItem(items, current);
            return items;
        }

        public CommaExpressItemType ParseItem(string item)
        {
            // The patterns are anchored, so at most one can match; a null item throws
            // ArgumentNullException. Example: [0,100]/10 is Step, @H is Number, ANY is Other.
            if (NumberRegex.IsMatch(item))
            {
                return CommaExpressItemType.Number;
            }
            if (RangeRegex.IsMatch(item))
            {
                return CommaExpressItemType.Range;
            }
            if (StepRegex.IsMatch(item))
            {
                return CommaExpressItemType.Step;
            }
            return CommaExpressItemType.Other;
        }

        private static void AddItem(IList<string> items, StringBuilder current)
        {
            string item = current.ToString().Trim();
            if (item.Length > 0)
            {
                items.Add(item);
            }
            current.Clear();
        }
    }
}
