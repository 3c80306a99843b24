/*
 * List helpers for run items that work on an EpdList, a list of DynamicModel rows keyed by column
 * name, and report results as Double? so scripts get numbers back. Rows and columns are addressed
 * by 1-based Double? positions that are truncated to int before use. Predicates passed in get a
 * cell or row value plus its 1-based row number; any exception they throw is reported through
 * TriggerRuntimeErrorEvent and counted as false, so one bad row never stops the scan. Most
 * functions change the passed list in place. ListNew builds on ListAddRow, and ListFind adds to
 * the shared _findTotalCounts and _findTotalMilliSecs timing counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using Jalnovik.EDS.ExcelAddIn.Core.Exception;
using System.Data;
using System.Collections;
using Jalnovik.EDS.ExcelAddIn.Core;
using System.Reflection;
using Velririx.EDS.ExcelAddIn.LanguagePackage;
using System.Xml.Serialization;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase {
    public abstract partial class CRunItemBase : SystemFunctionLibrary {

        /// <summary>
        /// Returns a new EpdList of the rows the predicate accepts, called with each row and its
        /// 1-based position from IndexOf. Returns null if the list or predicate is null. Only lists
        /// longer than TimedFindRowThreshold are timed, and each timed call adds one to
        /// _findTotalCounts and its elapsed milliseconds to _findTotalMilliSecs.
        /// </summary>
        public EpdList ListFind(EpdList epdList, Func<object, int, bool> func) {
            EpdList epdListRev = null;
            if(epdList == null || func == null) { return epdListRev; }

            Stopwatch stopwatch = null;
            if(epdList.Count > TimedFindRowThreshold) {
                _findTotalCounts++;
                stopwatch = new Stopwatch();
                stopwatch.Start();
            }

            // The Where is materialised by ToList inside this constructor, so every predicate
            // call, and the error reporting, happens before the stopwatch is read.
            epdListRev = new EpdList(epdList.Where((s) => {
                try {
                    return func(s, epdList.IndexOf(s) + 1);

                }
                catch(Exception ex) {
                    base.TriggerRuntimeErrorEvent(new FunctionErrorEventArgs(ex.ToString()));

                    return false;
                }
            }).ToList());

            if(stopwatch != null) {
                long milliSeconds = stopwatch.ElapsedMilliseconds;
                stopwatch.Stop();
                _findTotalMilliSecs += milliSeconds;
            }
            return epdListRev;
        }


        /// <summary>
        /// With no predicate this is the plain row count; otherwise it counts the rows the
        /// predicate accepts, with a throwing predicate counted as a non-match. A null list yields
        /// null, not zero.
        /// </summary>
        public Double? ListCount(EpdList epdList, Func<object, int, bool> func = null) {
            if(epdList == null) { return null; }
            if(func == null) { return epdList.Count; }
            return epdList.Where((s) => {
                try {
                    return func(s, epdList.IndexOf(s) + 1);

                }
                catch(Exception ex) {
                    base.TriggerRuntimeErrorEvent(new FunctionErrorEventArgs(ex.ToString()));

                    return false;
                }
            }).Count();
        }

        public object ListGetAtCol(EpdList epdList, Double? index, String col) {
            // Truncation then shift to 0-based, so index 2.7 becomes row 2 and idx 1, while a null
            // index becomes -1 and is rejected below.
            int idx = (int)(index.HasValue ? index.Value : 0) - 1;
            // Any bad input yields null: a missing list, an out-of-range row, a null row, or a
            // column that is unknown to the list or absent from that row.
            if(epdList == null || epdList.Count <= idx || idx < 0
              || string.IsNullOrEmpty(col)
              || epdList[idx] == null
              || !epdList.GetColumns().Contains(col)
              || !epdList[idx].ContainsKey(col)) { return null; }

            return epdList[idx][col];
        }

        /// <summary>
        /// A null list counts as zero columns rather than returning null.
        /// </summary>
        public Double? ListColCount(EpdList epdList) {
            if(epdList == null) { return 0; }
            return epdList.GetColumns().Count;
        }

        /// <summary>
        /// Returns the 1-based row of the first cell in the column that this.Equal matches to the
        /// value, or 0 when none matches or the list is null or empty. It returns -1 when the
        /// column is unknown, and throws when no column name is given.
        /// </summary>
        public Double? ListIsExist(EpdList epdList, String column, object value) {
            if(epdList == null) { return 0; }
            if(epdList.Count == 0) { return 0; }

            if(String.IsNullOrEmpty(column)) { throw new EpdBusinessException("Column name is null!"); }
            if(!epdList.GetColumns().Contains(column)) { return -1; }

            int r = 0;
            Boolean valueIsExist = false;
            for(r = 0; r < epdList.Count; r++) {
                if(epdList[r].ContainsKey(column)) {
                    object v = epdList[r][column];
                    if(this.Equal(v, value)) {
                        valueIsExist = true;
                        break;
                    }
                }
            }

            // The loop breaks with r on the matching row, so a hit at r = 2 returns 3.
            if(valueIsExist) { return r + 1; }
            return 0;
        }

        /// <summary>
        /// Writes one cell in place and returns the stored value, or null when the list, row
        /// position or column is invalid. The position must fall within 1 to Count.
        /// </summary>
        public object ListSetValue(EpdList epdList, Double? index, String column, object value) {
            if(epdList == null) { return null; }
            int idx = (int)(index.HasValue ? index.Value : 0);

            if(epdList.Count < idx || idx < 1 || String.IsNullOrEmpty(column) || !epdList.GetColumns().Contains(column)) { return null; }
            // An empty string is stored as null, so clearing a cell and writing "" give the same
            // result.
            if(value != null && value is string && (value as string) == string.Empty) { value = null; }

            epdList[idx - 1][column] = value;
            return value;
        }

        /// <summary>
        /// Returns the name of the column at a 1-based position in GetColumns order, or null when
        /// the position falls outside 1 to the column count.
        /// </summary>
        public String ListGetColName(EpdList epdList, Double? index) {
            if(epdList == null) { return null; }
            IList<String> cols = epdList.GetColumns();
            if(cols == null) { return null; }

            int idx = (int)(index.HasValue ? index.Value : 0);
            if(cols.Count < idx || idx < 1) { return null; }

            return cols[idx - 1];
        }

        /// <summary>
        /// Appends num rows, each holding every current column set to null, and returns the new row
        /// count. A null num adds no rows; a null list gets a new empty one, so only the rows added
        /// here are counted.
        /// </summary>
        public Double? ListAddRow(EpdList epdList, Double? num = 1) {
            if(epdList == null) { epdList = ListNew(0, null); }

            IList<String> cols = epdList.GetColumns();
            int row_num = (int)(num.HasValue ? num.Value : 0);
            for(int i = 0; i < row_num; i++) {
                Dictionary<String, object> dic = new Dictionary<string, object>();
                foreach(String col in cols) {
                    dic[col] = null;
                }
                epdList.Add(new DynamicModel(dic));
            }

            return epdList.Count;
        }

        /// <summary>
        /// Appends one row whose columns come from a comma-separated string, and returns the new
        /// count. Empty entries are dropped, so "A,,B" gives columns A and B. Values map to columns
        /// by position: missing values become null and extra values are ignored. Returns null when
        /// no column names remain.
        /// </summary>
        public Double? ListAddRow(EpdList epdList, string columnStr, object[] values) {
            String[] columns = null;
            if(!String.IsNullOrEmpty(columnStr)) {
                columns = columnStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            if(columns == null || columns.Length == 0) { return null; }
            if(values == null) { values = new object[0]; }
            if(epdList == null) {
                epdList = new EpdList(columns);
            }

            Dictionary<String, object> dic = new Dictionary<string, object>();
            for(int i = 0; i < columns.Length; i++) {
                String col = columns[i];
                if(values.Length > i) {
                    dic[col] = values[i];
                }
                else {
                    dic[col] = null;
                }
            }
            epdList.Add(new DynamicModel(dic));

            return epdList.Count;
        }

        /// <summary>
        /// Same as the string overload, but takes the column names as an array. A null list gets a
        /// new list built from these columns.
        /// </summary>
        public Double? ListAddRow(EpdList epdList, String[] columns, object[] values) {
            if(columns == null || columns.Length == 0) { return null; }
            if(values == null) { values = new object[0]; }
            if(epdList == null) {
                epdList = new EpdList(columns);
            }

            Dictionary<String, object> dic = new Dictionary<string, object>();
            for(int i = 0; i < columns.Length; i++) {
                String col = columns[i];
                if(values.Length > i) {
                    dic[col] = values[i];
                }
                else {
                    dic[col] = null;
                }
            }
            epdList.Add(new DynamicModel(dic));

            return epdList.Count;
        }

        /// <summary>
        /// Removes the row at a 1-based position and returns that position as truncated. A position
        /// out of range removes nothing but still returns the position. A null or empty list throws
        /// instead of returning.
        /// </summary>
        public Double? ListDeleteRow(EpdList epdList, Double? index) {
            if(epdList == null || epdList.Empty()) { throw new EpdBusinessException("list is empty!"); }
            epdList.GetColumns();

            int idx = (int)(index.HasValue ? index.Value : 0) - 1;
            if(idx < 0 || idx >= epdList.Count) { return idx + 1; }

            epdList.RemoveAt(idx);

            return idx + 1;
        }

        /// <summary>
        /// Turns a key/value list into global parameters. It uses columns named Key and Value in
        /// any letter case, or else the first two columns. Rows with an empty key or a key of NA in
        /// any case are skipped, and a later row with the same key overwrites an earlier one. The
        /// result of the language-package function is returned as a number.
        /// </summary>
        public Double? SetGlobalParaByList(EpdList epdList) {
            if(epdList == null || epdList.Empty()) { return null; }

            IDictionary<String, String> dicGlobalPara = new Dictionary<String, String>();
            IList<String> cols = epdList.GetColumns();
            if(cols == null || cols.Count < 2) { return null; }

            String keyCol = "Key";
            String valueCol = "Value";
            if(cols.Any((o) => o.ToUpper() == "KEY") && cols.Any((o) => o.ToUpper() == "VALUE")) {
                keyCol = cols.FirstOrDefault((o) => o.ToUpper() == "KEY");
                valueCol = cols.FirstOrDefault((o) => o.ToUpper() == "VALUE");
            }
            else {
                keyCol = cols[0];
                valueCol = cols[1];
            }

            foreach(DynamicModel model in epdList) {
                if(model.ContainsKey(keyCol)) {
                    String key = this._ValueToString(() => { return model[keyCol]; });
                    if(string.IsNullOrEmpty(key) || key.ToUpper() == "NA") { continue; }
                    object value = null;
                    if(model.ContainsKey(valueCol)) { value = model[valueCol]; }
                    dicGlobalPara[key] = this._ValueToString(() => { return value; });
                }
            }

            object obj = this.DelegateCommonFunctionCall(XTraceCore.LANGUAGE_PACKAGE_VALUE_TO_GLOBAL_FUNCTION
                                   , dicGlobalPara, this);

            if(obj == null) { return null; }
            // This unboxing cast succeeds only when the delegate returns a boxed int; any other
            // boxed type throws InvalidCastException.
            return (int)obj;
        }

        /// <summary>
        /// An empty column string gives an empty list with no columns and no rows. Otherwise the
        /// columns are split on commas and the list always starts with at least one row, so
        /// rowCount 0 or null gives a single null-filled row.
        /// </summary>
        public EpdList ListNew(Double? rowCount, String columnStr) {
            if(string.IsNullOrEmpty(columnStr)) { return new EpdList(); }

            EpdList epdList = new EpdList(columnStr.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            int row_num = (int)(rowCount.HasValue ? rowCount.Value : 0);
            if(row_num < 1) { row_num = 1; }
            ListAddRow(epdList, row_num);

            return epdList;
        }

        /// <summary>
        /// A null list reports zero deleted columns; otherwise the count comes from
        /// EpdList.DeleteColumns.
        /// </summary>
        public Double? ListDeleteColumns(EpdList listPara, String[] columns) {
            if(listPara == null) { return 0; }
            return listPara.DeleteColumns(columns);
        }

        /// <summary>
        /// Tests every cell of each column with the predicate, given value, 1-based row and column
        /// name. A null or 0 type keeps a column only if all its cells pass; any other type keeps
        /// it if at least one passes. With no rows, All is true, so type 0 returns every column and
        /// other types return none.
        /// </summary>
        public String[] ListFindColumns(EpdList listPara, Func<object, int, String, bool> func, Double? type = null) {
            if(listPara == null || func == null) { return null; }

            var cols = listPara.GetColumns();
            var resultCols = new List<String>();

            foreach(var col in cols) {
                var results = new List<Boolean>();
                for(int i = 0; i < listPara.Count; i++) {
                    var dm = listPara[i];
                    object val = null;
                    if(dm != null && dm.ContainsKey(col)) {
                        val = dm[col];
                    }

                    var result = false;
                    try {
                        result = func.Invoke(val, i + 1, col);
                    }
                    catch(Exception ex) {
                        base.TriggerRuntimeErrorEvent(new FunctionErrorEventArgs(ex.ToString()));
                    }

                    results.Add(result);
                }

                if(type == null || type == 0) {
                    if(results.All((o) => o)) {
                        resultCols.Add(col);
                    }
                }
                else {
                    if(results.Any((o) => o)) {
                        resultCols.Add(col);
                    }
                }


            }

            return resultCols.ToArray();
        }

        public Double? ListDeleteRows(EpdList listPara, Double?[] rows) {
            if(listPara == null) { return 0; }
            if(rows == null || rows.Length == 0) { return 0; }

            // Duplicates are dropped and positions sorted highest first, so deleting a later row
            // never shifts an earlier one; [2, 5, 2] becomes [5, 2], and removing row 5 leaves row
            // 2 in place. A null sorts last and becomes idx -1, which is skipped.
            var newRows = rows.Distinct().OrderByDescending((o) => { return o; }).ToList();

            int resultNum = 0;
            foreach(var row in newRows) {
                int idx = row == null ? -1 : (int)row.Value - 1;
                if(listPara.Count > idx && idx >= 0) {
                    listPara.RemoveAt(idx);
                    resultNum++;
                }
            }

            // Counts only the rows actually removed, so out-of-range and repeated positions add
            // nothing.
            return resultNum;
        }

        /// <summary>
        /// The row-wise twin of ListFindColumns: each row is tested across all columns, and its
        /// 1-based number is kept under the same all or any rule. With no columns, type 0 returns
        /// every row.
        /// </summary>
        public Double?[] ListFindRows(EpdList listPara, Func<object, int, String, bool> func, Double? type = null) {
            if(listPara == null || func == null) { return null; }

            var cols = listPara.GetColumns();
            var resultRows = new List<Double?>();

            for(int i = 0; i < listPara.Count; i++) {
                var dm = listPara[i];
                var results = new List<Boolean>();
                foreach(var col in cols) {
                    object val = null;
                    if(dm != null && dm.ContainsKey(col)) {
                        val = dm[col];
                    }

                    var result = false;
                    try {
                        result = func.Invoke(val, i + 1, col);
                    }
                    catch(Exception ex) {
                        base.TriggerRuntimeErrorEvent(new FunctionErrorEventArgs(ex.ToString()));
                    }

                    results.Add(result);
                }

                if(type == null || type == 0) {
                    if(results.All((o) => o)) {
                        resultRows.Add(i + 1);
                    }
                }
                else {
                    if(results.Any((o) => o)) {
                        resultRows.Add(i + 1);
                    }
                }
            }


            return resultRows.ToArray();
        }

        /// <summary>
        /// Returns the row's values as strings through _ValueToString, in the order the row's
        /// Values yields them. A null index, out-of-range position or null row gives null.
        /// </summary>
        public String[] ListGetRowArray(EpdList listPara, Double? index) {
            if(listPara == null) { return null; }
            if(index == null) { return null; }

            int idx = (int)index.Value - 1;
            if(listPara.Count <= idx || idx < 0) { return null; }

            if(listPara[idx] == null) { return null; }

            return listPara[idx].Values.Select((object o) => { return _ValueToString(() => { return o; }); }).ToArray();
        }

        /// <summary>
        /// Writes the same string into every column of the row and returns the written values
        /// joined by _Value_ToArrayString_1. A null row is first replaced with a new DynamicModel.
        /// </summary>
        public String ListSetValueToRow(EpdList listPara, Double? index, String value) {
            if(listPara == null || index == null) { return null; }
            int idx = (int)index.Value - 1;
            if(listPara.Count <= idx || idx < 0) { return null; }

            var model = listPara[idx];
            var cols = listPara.GetColumns();

            if(model == null) {
                model = new DynamicModel();
                listPara[idx] = model;
            }

            var properties = this.GetType().GetProperties();
            // When a public property of this run item has the same name as a column, the string is
            // converted with ConvertValue to that property's type; otherwise it is stored as text.
            // ToDictionary throws if GetColumns holds the same name twice.
            var pro_dic = cols.ToDictionary((o) => o, (o) => properties.FirstOrDefault((p) => p.Name == o));


            IList<String> temp_lst = new List<String>();
            for(int i = 0; i < cols.Count; i++) {
                var col = cols[i];
                if(pro_dic.ContainsKey(col) && pro_dic[col] != null) {
                    model[col] = ConvertValue(pro_dic[col].PropertyType, value);
                }
                else {
                    model[col] = value;
                }

                temp_lst.Add(value);
            }

            return _Value_ToArrayString_1(temp_lst.ToArray());
        }

        /// <summary>
        /// Writes values to columns by position. Columns past the end of the array keep their old
        /// values, and extra values are ignored, so only the values written appear in the returned
        /// string.
        /// </summary>
        public String ListSetValueToRow(EpdList listPara, Double? index, String[] value_array) {
            if(listPara == null || value_array == null || index == null) { return null; }
            int idx = (int)index.Value - 1;
            if(listPara.Count <= idx || idx < 0) { return null; }

            var model = listPara[idx];
            var cols = listPara.GetColumns();

            if(model == null) {
                model = new DynamicModel();
                listPara[idx] = model;
            }

            var properties = this.GetType().GetProperties();
            var pro_dic = cols.ToDictionary((o) => o, (o) => properties.FirstOrDefault((p) => p.Name == o));


            IList<String> temp_lst = new List<String>();
            for(int i = 0; i < cols.Count; i++) {
                if(value_array.Length > i) {
                    var col = cols[i];
                    if(pro_dic.ContainsKey(col) && pro_dic[col] != null) {
                        model[col] = ConvertValue(pro_dic[col].PropertyType, value_array[i]);
                    }
                    else {
                        model[col] = value_array[i];
                    }

                    temp_lst.Add(value_array[i]);
                }
            }
            return _Value_ToArrayString_1(temp_lst.ToArray());
        }

        /// <summary>
        /// Returns one string per row for the column; rows that are null or lack the column give
        /// null. An unknown column gives null for the whole result.
        /// </summary>
        public String[] ListGetColArray(EpdList listPara, String column) {
            if(listPara == null || String.IsNullOrEmpty(column)) { return null; }
            if(!listPara.GetColumns().Contains(column)) { return null; }

            IList<String> lst = new List<string>();
            foreach(var model in listPara) {
                if(model == null || !model.ContainsKey(column)) {
                    lst.Add(null);
                }
                else {
                    lst.Add(_ValueToString(() => { return model[column]; }));
                }
            }

            return lst.ToArray();
        }

        /// <summary>
        /// Writes the same string into the column on every row, creating DynamicModel objects for
        /// null rows. It converts the value through the property type when this run item has a
        /// property with the column's name.
        /// </summary>
        public String ListSetValueToCol(EpdList listPara, String column, String value) {
            if(listPara == null || String.IsNullOrEmpty(column)) { return null; }
            if(!listPara.GetColumns().Contains(column)) { return null; }

            var properties = this.GetType().GetProperties();
            var pro = properties.FirstOrDefault((o) => o.Name == column);


            IList<String> temp_lst = new List<String>();
            for(int i = 0; i < listPara.Count; i++) {
                var model = listPara[i];
                if(model == null) {
                    model = new DynamicModel();
                    listPara[i] = model;
                }
                if(pro == null) {
                    model[column] = value;
                }
                else {
                    model[column] = ConvertValue(pro.PropertyType, value);
                }

                temp_lst.Add(value);
            }

            return _Value_ToArrayString_1(temp_lst.ToArray());
        }

        /// <summary>
        /// Writes one value per row by position. Rows past the end of the array are left as they
        /// are and extra values are ignored.
        /// </summary>
        public String ListSetValueToCol(EpdList listPara, String column, String[] value_array) {
            if(listPara == null || value_array == null || String.IsNullOrEmpty(column)) { return null; }
            if(!listPara.GetColumns().Contains(column)) { return null; }

            var properties = this.GetType().GetProperties();
            var pro = properties.FirstOrDefault((o) => o.Name == column);

            IList<String> temp_lst = new List<String>();
            for(int i = 0; i < listPara.Count; i++) {
                if(value_array.Length > i) {
                    var model = listPara[i];
                    if(model == null) {
                        model = new DynamicModel();
                        listPara[i] = model;
                    }
                    if(pro == null) {
                        model[column] = value_array[i];
                    }
                    else {
                        model[column] = ConvertValue(pro.PropertyType, value_array[i]);
                    }

                    temp_lst.Add(value_array[i]);
                }
            }

            return _Value_ToArrayString_1(temp_lst.ToArray());
        }

        /// <summary>
        /// Returns a new list built from the passed list's string form with the extra columns
        /// added. The passed list itself is not changed here; with no columns or a null list, the
        /// same instance comes back.
        /// </summary>
        public EpdList ListAddCol(EpdList listPara, params String[] columns) {
            if(listPara == null || columns == null || columns.Length == 0) { return listPara; }

            EpdList resultList = new EpdList(listPara.ToString());
            resultList.AddColumns(columns);

            return resultList;
        }

        /// <summary>
        /// Appends one row to listPara_s for each row of listPara_t and returns the new count of
        /// listPara_s. Only columns that listPara_s has are copied, so columns found only in
        /// listPara_t are dropped.
        /// </summary>
        public Double? ListAddRowByList(EpdList listPara_s, EpdList listPara_t) {
            if(listPara_s == null || listPara_s.GetColumns().Count == 0) { return 0; }
            if(listPara_t == null || listPara_t.Count == 0) { return listPara_s.Count; }

            IList<String> cols = listPara_s.GetColumns();
            foreach(var model in listPara_t) {
                var newMode = new DynamicModel();
                // The new row is added before the null check, so a null row in listPara_t still
                // adds an empty row.
                listPara_s.Add(newMode);

                if(model == null) { continue; }

                foreach(String col in cols) {
                    if(model.ContainsKey(col)) {
                        newMode[col] = model[col];
                    }
                }
            }

            return listPara_s.Count;
        }
    }
}
