/*
 * Holds the shared error and result codes of run items, and looks up result values in condition
 * tables kept in DataDictionary. Each row's condition cells are matched against values taken from
 * this object's own properties by reflection. QueryTable3D scans rows in order and collects the
 * result cell of every matching row, or only the first when getTop1 is set; QueryTable reduces
 * that to one string. QueryTableDoWhile3D instead expands array-valued properties into one value
 * set per index and returns the first match for each set. GetWeightFromSubPart sums weight times
 * quantity over chosen Bom entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using System.Reflection;
using System.ComponentModel;
using Velririx.EDS.ExcelAddIn.LanguagePackage;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// 算法基类
    /// </summary>
    public abstract partial class CRunItemBase : SystemFunctionLibrary
    {
        #region 错误代码定义

        ///<summary>使用了非标参数</summary>
        [Description("使用了非标参数")]
        public const int B_USING_NOT_BE_ASSIGNMENTED_VAR = 0;
        /// <summary>
        /// The B_ codes run from 0 upward without gaps, so they stay apart from the negative
        /// UNSTANDARD codes and from the run results that start at 5000.
        /// </summary>
        [Description("Table中没有选中的行")]
        public const int B_NONE_ROW_SELECTED = 1;
        /// <summary>
        /// Unlike its neighbours, this code has no Description attribute, so any lookup of its
        /// message text by attribute finds none; the same holds for ONE_ROW_SELECTED.
        /// </summary>
        public const int B_ONE_ROW_SELECTED = 2;
        [Description("件号后缀为NA")]
        public const int B_NA_ROW_SELECTED = 3;
        [Description("件号后缀为_")]
        public const int B_PN_IS__ = 4;
        [Description("选件数量为_")]
        public const int B_QT_IS__ = 5;
        [Description("图号不匹配")]
        public const int B_DRAWING_NOT_MATCH = 6;
        [Description("件号不匹配")]
        public const int B_PARTNO_NOT_MATCH = 7;
        [Description("参数化件未找到对应的DLL文件")]
        public const int B_DLLFILENOFOUND = 8;
        [Description("未找到对应的虚拟件")]
        public const int B_SOVIRTUALPARTNOFOUND = 9;

        ///<summary>使用了函数SetUnStandrad()，文件设置为非标文件</summary>
        [Description("使用了函数SetUnStandrad()，文件设置为非标文件 ")]
        public const int UNSTANDARD_SETUNSTANDARD = -900;
        /// <summary>
        /// These codes are negative multiples of 100, from -100 down to -900.
        /// </summary>
        [Description("因LIMITATION条件满足而非标")]
        public const int UNSTANDARD_CHECKLIMITATION = -100;
        [Description("输入参数超出取值范围而非标")]
        public const int UNSTANDARD_INPUTPARAM = -200;
        [Description("Bom有非标子件而非标")]
        public const int UNSTANDARD_CHILD = -300;
        [Description("PartNo或ComponentNo没有匹配项而非标")]
        public const int UNSTANDARD_PARTNO_NOMATCH = -400;
        [Description("SO运算时未找到对应的虚拟件")]
        public const int SOVIRTUALPARTNOFOUND = -500;
        [Description("未找到材料后缀")]
        public const int MATERIALNOFOUND = -600;
        [Description("使用了非标参数")]
        public const int USE_UNSTANDARD_PARAMTER = -700;
        [Description("件号相同，非标变量不同")]
        public const int SAMEPNBUTOUTPARADIFFERENT = -800;
        #endregion
        #region 运行结果

        /// <summary>
        /// Run-result codes start at 5000 and mostly step by 100; 5110 and 5120 refine
        /// NONE_ROW_SELECTED for the PN and QT tables.
        /// </summary>
        [Description("计算表格时使用的未赋值的中间变量")]
        public const int USING_NOT_BE_ASSIGNMENTED_VAR = 5000;

        [Description("Table中没有选中的行")]
        public const int NONE_ROW_SELECTED = 5100;

        [Description("PN Table中没有选中的行")]
        public const int NONE_ROW_SELECTED_PN = 5110;

        [Description("QT Table中没有选中的行")]
        public const int NONE_ROW_SELECTED_QT = 5120;

        public const int ONE_ROW_SELECTED = 5200;

        [Description("件号后缀为NA")]
        public const int NA_ROW_SELECTED = 5300;

        [Description("件号后缀为_")]
        public const int PN_IS__ = 5400;

        [Description("选件数量为_")]
        public const int QT_IS__ = 5500;

        [Description("图号不匹配")]
        public const int DRAWING_NOT_MATCH = 5600;

        [Description("未找到对应的DLL文件")]
        public const int DLLFILENOFOUND = 5700;

        [Description("未找到对应的DLL文件和件号信息")]
        public const int DLLFILE_AND_PART_NOFOUND = 5800;

        [Description("在系统中没有找到对应的件号信息")]
        public const int PART_NOFOUND = 5900;

        [Description("件号相同但结构不同")]
        public const int SamePartUnStructure = 6000;

        [Description("运算时出现异常,请查看日志")]
        public const int RUNINGEXCEPTION = 6100;

        [Description("数量计算出负数或零")]
        public const int QT_ZERO_MINUS = 6200;

        [Description("长度、宽度、厚度计算出负数或零")]
        public const int VALUE_ZERO_MINUS = 6300;

        [Description("重量不在范围内")]
        public const int WEIGHT_NOT_INRANGE = 6400;

        /// <summary>
        /// The {0} in this Description is a format slot, so the text must be formatted with a value
        /// before it reads as a complete message; DIFFERENTMP works the same way.
        /// </summary>
        [Description("出厂件号 {0} 装箱转换后出现不同List值")]
        public const int DIFFERENTLIST = 6500;

        [Description("出厂件号 {0} 装箱转换后出现不同MP值")]
        public const int DIFFERENTMP = 6600;

        /// <summary>
        /// 5850 and 5950 are declared last but fall between 5800/5900 and 5900/6000 numerically;
        /// this text has two slots, {0} and {1}.
        /// </summary>
        [Description("件号{0}中的关键属性\"{1}\"为空")]
        public const int PARTPROPISNULL = 5850;

        [Description("没有选出件号：在产品库{0}中没有选出满足条件的件号")]
        public const int NONEMATCHPARTS = 5950;

        #endregion

        protected Dictionary<string, string> InputParamDic;

        public bool IgnoreLimitCheck { get; set; }

        /// <summary>
        /// Excute, SetInputParameter, GetItemType, GetInputParams and GetOutputPropertyList have no
        /// body here, so every concrete run item must supply them.
        /// </summary>
        public abstract void Excute();

        public abstract void SetInputParameter(Dictionary<string, string> input);

        public abstract RunItemType GetItemType();

        /// <summary>
        /// A delegate assigned from outside; it is null until set, and calling it unset throws
        /// NullReferenceException.
        /// </summary>
        public Func<string, string> GetDrawingNo;

        public FMItem fmItem;

        /// <summary>
        /// Returns null by default, a third state besides true and false; derived items may
        /// override it to give a definite answer.
        /// </summary>
        public virtual bool? IsBlock { get { return null; } }

        /// <summary>
        /// Runs QueryTable3D with getTop1 set, so the scan stops at the first matching row, and
        /// returns that one value. It gives null when the table or result column is missing, when
        /// no row matches, or when the matched cell was "NA".
        /// </summary>
        public string QueryTable(string tNo, string rNo, string qCol = "")
        {
            var result = QueryTable3D(tNo, rNo, true, qCol);
            if (result != null)
            {
                return result.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Passing no IDs through params gives an empty array, which returns 0 here without reading
        /// Bom.
        /// </summary>
        public double GetWeightFromSubPart(params int[] bomIds)
        {
            if (bomIds == null || bomIds.Length == 0)
            {
                return 0;
            }
            else
            {
                // Sums Weight times Qty over entries whose ID is in bomIds, leaving out entries
                // with a null or non-positive Qty. E.g. IDs 3 and 5 with weights 2.0 and 1.5 and
                // quantities 4 and 2 give 2.0*4 + 1.5*2 = 11.
                return
                    
                Bom.Bom.Where(o => (bomIds.Contains(o.ID)) && o.Qty.HasValue && o.Qty.Value > 0).Sum(o => (o.Weight * o.Qty.Value));
            }
        }

        private string __PartNumber;

        private string __MatSuffix;

        /// <summary>
        /// Returns, for each index of the array-valued condition properties, the result cell of the
        /// first matching row; with no array properties it acts as a top-1 search over a single
        /// value set.
        /// </summary>
        public string[] QueryTableDoWhile3D(string tNo, string rNo, string qCol = "")
        {
            var result = new List<string>();

            // A null here is the same answer as an empty match list at the end, so callers cannot
            // tell a missing table or result column from no match.
            if (!DataDictionary.ContainsKey(tNo)) return null;
            if (!DataDictionary[tNo].Any(o => o.Any(p => p.Key == rNo))) return null;

            var dict = DataDictionary[tNo];
            var varDictionary = new Dictionary<string, object>();

            var type = this.GetType();
            string[] qArrary = null;
            ExpressionParse analysis = new ExpressionParse();

            if (string.IsNullOrEmpty(qCol))
            {
                // Without qCol, every column name seen in any row becomes a condition column,
                // except the result column and names starting with "R:".
                qArrary = DataDictionary[tNo].SelectMany(o => o.Select(p => p.Key)).Distinct().Where(o => o != rNo && !o.StartsWith("R:")).ToArray();
            }
            else
            {
                // Names are not trimmed, so a space around a name stays part of it and no property
                // of that name will be found.
                qArrary = qCol.Split(',');
            }

            var arrayTitles = new List<string>();

            foreach (var k in qArrary)
            {
                // An entry "Head>Title" feeds condition column Title: with Head "V:text" the
                // literal text is used, otherwise property Head is read. E.g. "V:5>Width" sets
                // Width to the string "5", while "Len>Width" reads property Len.
                if (k.Contains(">"))
                {
                    var headStr = k.Substring(0, k.IndexOf('>'));
                    var titleStr = k.Substring(k.IndexOf('>') + 1);

                    if (headStr.StartsWith("V:"))
                    {
                        varDictionary[titleStr] = headStr.Substring(2);
                    }
                    else
                    {
                        // GetProperty searches public properties; a missing one still registers
                        // the column with null, so that column is tested against null instead of
                        // being ignored.
                        var p2 = type.GetProperty(headStr);
                        if (p2 != null)
                        {
                            // Array-typed properties are noted so their elements can be matched
                            // one at a time below.
                            if (p2.PropertyType.IsArray)
                            {
                                arrayTitles.Add(titleStr);
                            }
                            varDictionary[titleStr] = p2.GetValue(this, null);
                        }
                        else
                        {
                            varDictionary[titleStr] = null;
                        }
                    }
                }
                else
                {
                    var p2 = type.GetProperty(k);
                    if (p2 != null)
                    {
                        if (p2.PropertyType.IsArray)
                        {
                            arrayTitles.Add(k);
                        }
                        varDictionary[k] = p2.GetValue(this, null);
                    }
                    else
                    {
                        varDictionary[k] = null;
                    }
                }
            }

            List<Dictionary<string, object>> varList = new List<Dictionary<string, object>>();
            if (arrayTitles.Any())
            {
                // The number of value sets is the length of the longest non-null array. E.g.
                // arrays of lengths 3 and 1 give three sets, and the shorter array supplies null
                // for indices 1 and 2. If every array is null or empty, the query returns null.
                int arrayMaxLengh = varDictionary.Where(o => arrayTitles.Contains(o.Key) && o.Value != null).Select(o => (o.Value is Array ? (o.Value as Array).Length : 0)).DefaultIfEmpty(0).Max();
                if (arrayMaxLengh == 0)
                {
                    return null;
                }
                for (int i = 0; i < arrayMaxLengh; i++)
                {
                    var varDic2 = new Dictionary<string, object>();
                    foreach (var pair in varDictionary)
                    {
                        if (arrayTitles.Contains(pair.Key))
                        {
                            var arrary = pair.Value as Array;
                            if (arrary != null && arrary.Length > i)
                            {
                                varDic2[pair.Key] = arrary.GetValue(i);
                            }
                            else
                            {
                                varDic2[pair.Key] = null;
                            }
                        }
                        else
                        {
                            // Scalar values are shared unchanged by every set.
                            varDic2[pair.Key] = pair.Value;
                        }
                    }

                    varList.Add(varDic2);
                }
            }
            else
            {
                varList.Add(varDictionary);
            }

            foreach (var varDic2 in varList)
            {
                // elementStart marks where this set's results begin, so the ELSE check below
                // counts only matches from the current set.
                int elementStart = result.Count;
                foreach (var l in dict)
                {
                    // Rows without a cell for rNo are skipped. Within a row, only columns present
                    // in the value set are tested, and testing stops at the first failing cell.
                    if (l.Any(p => p.Key == rNo))
                    {
                        bool isMatch = true;
                        bool? elseConditonMatch = null;

                        foreach (var k in l)
                        {
                            if (k.Key != rNo)
                            {
                                if (varDic2.ContainsKey(k.Key))
                                {
                                    isMatch = isMatch && MatchConditionStr(k.Value, varDic2[k.Key], analysis, k.Key);
                                    // A cell reading ELSE in any letter case marks the row as a
                                    // fallback; the flag is set before the failure check, so the
                                    // failing cell itself can set it.
                                    if (k.Value.ToUpper() == "ELSE" && (!elseConditonMatch.HasValue))
                                    {
                                        elseConditonMatch = true;
                                    }

                                    if (!isMatch)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        //记录下匹配的值
                        if (isMatch)
                        {
                            if (elseConditonMatch.HasValue && elseConditonMatch.Value)
                            {
                                if (result.Count == elementStart)
                                {
                                    result.Add(l.First(o => o.Key == rNo).Value);
                                    // Each set stops at its first matching row, so it adds at most
                                    // one value; a set with no match adds none, which moves later
                                    // values to lower positions in the returned array.
                                    break;
                                }
                                else
                                {
                                    //已匹配到结果的值的查询，继续查询下一条件
                                    continue;
                                }                                
                            }
                            result.Add(l.First(o => o.Key == rNo).Value);
                            break;
                        }

                    }
                }
            }

            // A value "@Name" is replaced by the text of property Name. If Name is not a property,
            // "@Name" is kept; a null property value gives "". "NA" becomes null.
            for (int i = 0; i < result.Count; i++)
            {
                var row = result[i];
                if (row != null)
                {
                    if (row.StartsWith("@"))
                    {
                        var pName = row.Substring(1);
                        var pInfo = type.GetProperty(pName);
                        if (pInfo != null)
                        {
                            row = "" + pInfo.GetValue(this, null);
                            result[i] = row;
                        }
                    }
                    else if ("NA" == row)
                    {
                        result[i] = null;
                    }
                }
            }
            // An empty result list gives null rather than an empty array.
            if (result.Count > 0)
            {
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Collects the result of every matching row rather than only the first.
        /// </summary>
        public string[] QueryTable3D(string tNo, string rNo, string qCol = "")
        {
            return QueryTable3D(tNo, rNo, false, qCol);
        }

        /// <summary>
        /// Builds the table and value set the same way as QueryTableDoWhile3D, but arrays are not
        /// expanded: each value goes to MatchConditionStr whole.
        /// </summary>
        public string[] QueryTable3D(string tNo, string rNo, bool getTop1, string qCol = "")
        {
            var result = new List<string>();

            if (!DataDictionary.ContainsKey(tNo)) return null;
            if (!DataDictionary[tNo].Any(o => o.Any(p => p.Key == rNo))) return null;

            var dict = DataDictionary[tNo];
            var varDictionary = new Dictionary<string, object>();

            var type = this.GetType();
            string[] qArrary = null;
            ExpressionParse analysis = new ExpressionParse();

            if (string.IsNullOrEmpty(qCol))
            {
                qArrary = DataDictionary[tNo].SelectMany(o => o.Select(p => p.Key)).Distinct().Where(o => o != rNo && !o.StartsWith("R:")).ToArray();
            }
            else
            {
                qArrary = qCol.Split(',');
            }

            foreach (var k in qArrary)
            {
                if (k.Contains(">"))
                {
                    var headStr = k.Substring(0, k.IndexOf('>'));
                    var titleStr = k.Substring(k.IndexOf('>') + 1);

                    if (headStr.StartsWith("V:"))
                    {
                        varDictionary[titleStr] = headStr.Substring(2);
                    }
                    else
                    {
                        var p2 = type.GetProperty(headStr);
                        if (p2 != null)
                        {
                            varDictionary[titleStr] = p2.GetValue(this, null);
                        }
                        else
                        {
                            varDictionary[titleStr] = null;
                        }
                    }
                }
                else
                {
                    var p2 = type.GetProperty(k);
                    if (p2 != null)
                    {
                        varDictionary[k] = p2.GetValue(this, null);
                    }
                    else
                    {
                        varDictionary[k] = null;
                    }
                }
            }

            // Rows are scanned in table order, so row order decides what ELSE rows contribute.
            foreach (var l in dict)
            {
                if (l.Any(p => p.Key == rNo))
                {
                    bool isMatch = true;
                    bool? elseConditonMatch = null;

                    foreach (var k in l)
                    {
                        if (k.Key != rNo)
                        {
                        if (varDictionary.ContainsKey(k.Key))
                        {
                            isMatch = isMatch && MatchConditionStr(k.Value, varDictionary[k.Key], analysis, k.Key);
                            if (k.Value.ToUpper() == "ELSE" && (!elseConditonMatch.HasValue))
                            {
                                elseConditonMatch = true;
                            }

                                if (!isMatch)
                                {
                                    break;
                                }
                            }
                        }
                    }

                //记录下匹配的值
                if (isMatch)
                {
                    // A matching ELSE row counts only while nothing has been collected. E.g. with
                    // rows [A=1 → x] and [A=ELSE → y], A=1 gives [x] and the ELSE row is skipped.
                    // With A=2 the first row fails, and the result is [y] if MatchConditionStr
                    // accepts ELSE. An ELSE row placed first can be collected and then be followed
                    // by later specific matches.
                    if (elseConditonMatch.HasValue && elseConditonMatch.Value)
                    {
                        if (result.Count == 0)
                        {
                            result.Add(l.First(o => o.Key == rNo).Value);

                            if (getTop1)
                            {
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            //已匹配到结果的值的查询，继续查询下一条件
                            continue;
                        }
                    }
                    //匹配到值之后继续匹配下一个条件行
                    result.Add(l.First(o => o.Key == rNo).Value);
                    // With getTop1, the first non-ELSE match ends the scan, and QueryTable relies
                    // on this.
                    if (getTop1)
                    {
                        break;
                    }
                }
            }
            }

            // Same post-processing as in QueryTableDoWhile3D: "@Name" becomes the property's text
            // and "NA" becomes null.
            for (int i = 0; i < result.Count; i++)
            {
                var row = result[i];
                if (row != null)
                {
                    if (row.StartsWith("@"))
                    {
                        var pName = row.Substring(1);
                        var pInfo = type.GetProperty(pName);
                        if (pInfo != null)
                        {
                            row = "" + pInfo.GetValue(this, null);
                            result[i] = row;
                        }
                    }
                    else if ("NA" == row)
                    {
                        result[i] = null;
                    }
                }
            }
            if (result.Count > 0)
            {
                return result.ToArray();
            }
            return null;
        }

        /// <summary>
        /// 超过此行数的列表查询计入耗时统计
        /// </summary>
        private const int TimedFindRowThreshold = 5000;

        /// <summary>
        /// These counters are static, so the totals are shared by all run items in the process
        /// rather than kept per instance; the protected pair is open to derived classes.
        /// </summary>
        private static long _findTotalMilliSecs = 0;
        private static int _findTotalCounts = 0;

        protected static long _findSinleValueTotalMilliSecs = 0;
        protected static int _findSinleValueTotalCounts = 0;

        public abstract Dictionary<string, string> GetInputParams();

        public abstract List<DbPropertyInfo> GetOutputPropertyList();
    }
}
