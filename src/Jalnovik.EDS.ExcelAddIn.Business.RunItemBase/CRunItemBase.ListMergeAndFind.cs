/*
 * Table helpers on a partial class. One method groups rows whose key columns match as text and
 * sums a numeric column per group. Two overloads look up one value by key columns through the
 * list's index. Another finds one value by a predicate over the rows. For lists longer than
 * TimedFindRowThreshold, both find methods count the call and add the elapsed milliseconds to the
 * shared _findSinleValueTotalCounts and _findSinleValueTotalMilliSecs totals. A part-number setter
 * hands off through DelegateCommonFunctionCall, and a private helper turns loose values into an
 * int.
 */
namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;

    public abstract partial class CRunItemBase : SystemFunctionLibrary
    {
        #region 函数实现代码


        #region EpdList

        /// <summary>
        /// 前缀合并
        /// </summary>
        /// <param name="listPara"></param>
        /// <param name="column_array">分组列名</param>
        /// <param name="column_s">需要合并的列名</param>
        /// <param name="column_d">合并结果列名</param>
        /// <returns></returns>
        public EpdList ListSameRowArrayOp(EpdList listPara, string[] column_array, string column_s, string column_d)
        {
            // With fewer than two rows there is nothing to merge, so the same list instance is
            // returned, not a copy; each invalid-argument exit below does the same.
            if (listPara == null || listPara.Count < 2)
            {
                return listPara;
            }

            var allCols = listPara.GetColumns();
            if (column_array == null || column_array.Length == 0 || 
                string.IsNullOrEmpty(column_s) || string.IsNullOrEmpty(column_d) || 
                !allCols.Contains(column_s) || !allCols.Contains(column_d))
            {
                return listPara;
            }

            // Each inner list is a group, and its first row is the group's key. Groups keep the
            // order in which their keys first appear, and that order becomes the order of the
            // result.
            var SameRowGroup = new List<List<DynamicModel>>();
            foreach (var model in listPara)
            {
                List<DynamicModel> SameRows = null;
                // This is a linear search over the groups found so far, so the cost grows with
                // rows times distinct keys.
                foreach (var sameRow in SameRowGroup)
                {
                    if (sameRow.Count == 0)
                    {
                        continue;
                    }
                    var curModel = sameRow[0];
                    bool isSame = true;
                    foreach (var column in column_array)
                    {
                        // Key values are compared as strings from _ValueToString, so values of
                        // different types match when their text matches.
                        if (this._ValueToString(() => curModel[column]) != this._ValueToString(() => model[column]))
                        {
                            isSame = false;
                            break;
                        }
                    }
                    if (isSame)
                    {
                        SameRows = sameRow;
                        break;
                    }
                }

                // No group matched, so this row starts a new one. Because the row is added
                // straight after, no group is ever left empty.
                if (SameRows == null)
                {
                    SameRows = new List<DynamicModel>();
                    SameRowGroup.Add(SameRows);
                }

                SameRows.Add(model);
            }

            var result = new EpdList();
            foreach (var row in SameRowGroup)
            {
                // A merged group becomes a copy of its first row with column_d set to the sum of
                // column_s. For example, key column k with rows (k=A, s=1), (k=A, s=2) and (k=B,
                // s=5) gives a row A with d=3 and a row B.
                if (row.Count > 1)
                {
                    var firstModel = row[0];
                    var newRow = new DynamicModel(firstModel.ToDictionary());
                    // Each row's column_s is passed through ConvertValue to double before summing,
                    // so the total holds values from every row in the group, not just the first.
                    newRow[column_d] = row.Sum(o => (double)this.ConvertValue(typeof(double), o[column_s]));
                    result.Add(newRow);
                }
                else if (row.Count == 1)
                {
                    // A lone row is copied unchanged, so its column_d keeps whatever value it
                    // already had.
                    var firstModel = row[0];
                    var newRow = new DynamicModel(firstModel.ToDictionary());
                    result.Add(newRow);
                }
            }
            return result;
        }

        /// <summary>
        /// 从类表一列数字, 返回第一个匹配的数据列值；如果没有匹配项，返回null
        /// </summary>
        /// <param name="epdList">列表</param>
        /// <param name="colStr">列名列表，逗号分隔</param>
        /// <param name="valueStr">列值列表，逗号分隔</param>
        /// <param name="column">返回列</param>
        /// <remarks>colStr列的数据将转成字符串进行判断</remarks>
        /// <returns></returns>
        public object ListFindSingleValueIndex(EpdList epdList, string colStr, string valueStr, string column)
        {
            // Empty column names are dropped but empty values are kept, so "a,,b" yields two
            // columns while "x,,y" yields three values with an empty middle one.
            var cols = string.IsNullOrEmpty(colStr) ? new string[] { } : colStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var values = string.IsNullOrEmpty(valueStr) ? new string[] { } : valueStr.Split(new char[] { ',' });
            return this.ListFindSingleValueIndex(epdList, cols, values, column);
        }

        /// <summary>
        /// 从类表一列数字, 返回第一个匹配的数据列值；如果没有匹配项，返回null
        /// </summary>
        /// <param name="epdList">列表</param>
        /// <param name="col_array">列名列表</param>
        /// <param name="value_array">列值列表</param>
        /// <param name="column">返回列</param>
        /// <remarks>col_array列的数据将转成字符串进行判断</remarks>
        /// <returns></returns>
        public object ListFindSingleValueIndex(EpdList epdList, string[] col_array, string[] value_array, string column)
        {
            // A null list gives null, so to a caller it looks the same as "no match".
            if (epdList == null)
            {
                return null;
            }

            Stopwatch w = null;
            // Only calls on lists longer than TimedFindRowThreshold are timed. On each return path
            // below the elapsed milliseconds are added to the shared total before returning.
            if (epdList.Count > TimedFindRowThreshold)
            {
                _findSinleValueTotalCounts++;
                w = new Stopwatch();
                w.Start();
            }

            var columns = epdList.GetColumns();
            if (!columns.Contains(column))
            {
                if (w != null)
                {
                    var milisec = w.ElapsedMilliseconds;
                    w.Stop();
                    _findSinleValueTotalMilliSecs += milisec;
                }
                return null;
            }

            // The lookup runs only when IndexFind accepts these columns. Otherwise the method
            // returns null without scanning rows.
            if (epdList.IndexFind(col_array))
            {
                var rows = epdList.FindRowsByIndex(col_array, value_array, true);
                if (rows != null && rows.Count > 0)
                {
                    if (w != null)
                    {
                        var milisec = w.ElapsedMilliseconds;
                        w.Stop();
                        _findSinleValueTotalMilliSecs += milisec;
                    }
                    // If several rows share the key, only the first row from the index lookup
                    // supplies the value.
                    return rows[0][column];
                }
                else
                {
                    if (w != null)
                    {
                        var milisec = w.ElapsedMilliseconds;
                        w.Stop();
                        _findSinleValueTotalMilliSecs += milisec;
                    }
                    return null;
                }

            }
            
            if (w != null)
            {
                var milisec = w.ElapsedMilliseconds;
                w.Stop();
                _findSinleValueTotalMilliSecs += milisec;
            }
            return null;
        }

        /// <summary>
        /// 从类表一列数字, 返回第一个匹配的数据列值；如果没有匹配项，返回null
        /// </summary>
        /// <param name="listPara"></param>
        /// <param name="func"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public object ListFindSingleValue(EpdList listPara, Func<object, int, bool> func, string column)
        {
            // Unlike the index overload, a null or empty column name is rejected here before any
            // timing starts.
            if (listPara == null || func == null || string.IsNullOrEmpty(column))
            {
                return null;
            }

            Stopwatch w = null;
            if (listPara.Count > TimedFindRowThreshold)
            {
                _findSinleValueTotalCounts ++;
                w = new Stopwatch();
                w.Start();
            }

            // Here the missing-column exit returns before the elapsed time is added, even though
            // the call was already counted.
            var columns = listPara.GetColumns();
            if (!columns.Contains(column))
            {
                return null;
            }

            for (int i = 0; i < listPara.Count; i++)
            {
                var dm = listPara[i];
                try
                {
                    // The predicate gets the row and its 1-based position, so the first row is
                    // passed as 1, not 0.
                    if (func(dm, i + 1))
                    {
                        if (w != null)
                        {
                            var milisec = w.ElapsedMilliseconds;
                            w.Stop();
                            _findSinleValueTotalMilliSecs += milisec;
                        }
                        return dm[column];
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the predicate is reported through the runtime-error event
                    // and the scan moves on to the next row, so one bad row does not stop the
                    // search.
                    base.TriggerRuntimeErrorEvent(new FunctionErrorEventArgs(ex.ToString()));
                }
            }

            if (w != null)
            {
                var milisec = w.ElapsedMilliseconds;
                w.Stop();
                _findSinleValueTotalMilliSecs += milisec;
            }
            return null;
        }

        /// <summary>
        /// 设置部件料号
        /// </summary>
        /// <param name="partId">部件ID</param>
        /// <param name="partNo">料号</param>
        /// <returns>错误信息</returns>
        public string SetApvpPartNo(double? partId, string partNo)
        {
            // The call is handed off by FunctionId with the part ID, the part number and this
            // instance. Any result that is not a string comes back as null.
            return this.DelegateCommonFunctionCall(FunctionId.SetApvpPartNo, new object[] { partId, partNo, this }) as string;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Converts a loose value to int, with -1 for null or unparsable input.
        /// </summary>
        private static int _Value_To_Int(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            if (obj is int)
            {
                return (int)obj;
            }
            if (obj is double)
            {
                // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
                return (int)(double)obj;
            }
            var i = -1;
            // Any other type is parsed from its ToString text. For example, "12" gives 12, but
            // "12.5" fails int parsing and gives -1.
            if (int.TryParse(obj.ToString(), out i))
            {
                return i;
            }
            return -1;
        }

        #endregion

        #endregion
    }
}
