/*
 * Keeps a formula list as rows of DynamicModel, together with a declared column order and any
 * number of lookup indexes built over chosen columns. Columns grow as rows bring new keys:
 * GetColumns folds row keys into the declared list, and AddColumns pads existing rows with null.
 * Each index maps the text form of a row's values in the chosen columns to the matching rows. An
 * index is a snapshot, so Load rebuilds every index and DeleteColumns drops each index that uses a
 * deleted column. ToString and the text constructor carry columns and rows through compact JSON,
 * but not the indexes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalnovik.EDS.ExcelAddIn.FunctionLibrary
{
    /// <summary>
    /// 公式中的列表：DynamicModel 行的集合，并记录它的列和按列建立的索引
    /// </summary>
    public class EpdList : List<DynamicModel>
    {
        /// <summary>
        /// Declared column names in first-seen order. Names are added by AddColumns and GetColumns
        /// and leave only through DeleteColumns, so they outlive the rows that brought them.
        /// </summary>
        private readonly List<string> _columns = new List<string>();

        /// <summary>
        /// Indexes keyed by the trimmed, comma-joined column names (for example "Width,Finish").
        /// Each one maps an IndexKey value to the rows that share it, in list order. Column order
        /// matters, so "Finish,Width" would be a separate index.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, List<DynamicModel>>> _indexes = new Dictionary<string, Dictionary<string, List<DynamicModel>>>();

        public EpdList()
        {
        }

        /// <summary>
        /// Declares no columns and builds no indexes; GetColumns later takes the column names from
        /// the rows' keys.
        /// </summary>
        public EpdList(IEnumerable<DynamicModel> rows)
            : base(rows)
        {
        }

        /// <summary>
        /// The list is still empty here, so AddColumns only records the names and has no rows to
        /// pad.
        /// </summary>
        public EpdList(string[] columns)
        {
            AddColumns(columns);
        }

        /// <summary>
        /// 读取 ToString() 写出的文本
        /// </summary>
        public EpdList(string text)
        {
            JObject json;
            // DateParseHandling.None keeps date-like text as strings, so a value written by
            // ToString comes back with the same type rather than as a DateTime.
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                json = JObject.Load(reader);
            }
            // Columns are recorded before any row is added, so loaded rows are not padded and keep
            // only the keys written for them.
            AddColumns(json["Columns"].Select(o => (string)o).ToArray());
            foreach (JToken row in json["Rows"])
            {
                // A null row written by ToString comes back as a null entry, so row positions
                // match.
                if (row.Type == JTokenType.Null)
                {
                    Add(null);
                    continue;
                }
                var model = new DynamicModel();
                foreach (JProperty property in ((JObject)row).Properties())
                {
                    // Scalars are stored as the raw JValue value; for example, a JSON integer
                    // arrives as Newtonsoft's long, not as the int it may have been. Any other
                    // token goes through ToObject<object>().
                    model[property.Name] = property.Value is JValue ? ((JValue)property.Value).Value : property.Value.ToObject<object>();
                }
                Add(model);
            }
        }

        /// <summary>
        /// 列名：声明的列，然后是各行中出现的列（按首次出现的顺序，出现过的列一直保留）
        /// </summary>
        public IList<string> GetColumns()
        {
            // Also updates _columns as it goes. For example, declared ["A"] plus a row with keys B
            // and A gives ["A","B"], and B stays even if that row is later removed. Null rows are
            // skipped.
            foreach (DynamicModel row in this)
            {
                if (row == null)
                {
                    continue;
                }
                foreach (string key in row.Keys)
                {
                    if (!_columns.Contains(key))
                    {
                        _columns.Add(key);
                    }
                }
            }
            // A copy is returned, so callers cannot change the declared order through it.
            return new List<string>(_columns);
        }

        public bool Empty()
        {
            return Count == 0;
        }

        /// <summary>
        /// Replaces every row and then rebuilds each existing index over the new rows, because
        /// indexes hold references to the old rows.
        /// </summary>
        public void Load(IEnumerable<DynamicModel> rows)
        {
            Clear();
            AddRange(rows);
            // The keys are copied with ToList because RebuildIndex writes to _indexes, and
            // changing a dictionary while enumerating its keys throws. If an indexed column no
            // longer exists, RebuildIndex returns false and that entry is not replaced.
            foreach (string indexColumns in _indexes.Keys.ToList())
            {
                RebuildIndex(indexColumns);
            }
        }

        /// <summary>
        /// A name already declared is not added again. Values already in rows are never
        /// overwritten; only the missing keys are set.
        /// </summary>
        public void AddColumns(string[] columns)
        {
            foreach (string column in columns)
            {
                if (!_columns.Contains(column))
                {
                    _columns.Add(column);
                }
                // Pads each non-null row that lacks the column with null, so every declared column
                // is present as a key.
                foreach (DynamicModel row in this.Where(o => o != null && !o.ContainsKey(column)))
                {
                    row[column] = null;
                }
            }
        }

        /// <summary>
        /// 删除列及各行中该列的值，返回删除的列数
        /// </summary>
        public int DeleteColumns(string[] columns)
        {
            if (columns == null)
            {
                return 0;
            }
            // Uses GetColumns rather than _columns, so a key found only in rows still counts as an
            // existing column.
            IList<string> existing = GetColumns();
            int deleted = 0;
            // Distinct and the existence filter make the count honest: for example,
            // ["Width","Width","Missing"] deletes one column and returns 1.
            foreach (string column in columns.Distinct().Where(o => existing.Contains(o)))
            {
                _columns.Remove(column);
                // Every index whose column set contains the deleted column is dropped, because its
                // keys would now refer to missing values. ToList is needed because the dictionary
                // is changed inside the loop.
                foreach (string indexColumns in _indexes.Keys.Where(o => o.Split(',').Contains(column)).ToList())
                {
                    _indexes.Remove(indexColumns);
                }
                foreach (DynamicModel row in this.Where(o => o != null))
                {
                    row.Remove(column);
                }
                deleted++;
            }
            return deleted;
        }

        /// <summary>
        /// 按列（可逗号分隔）重建索引；有列不存在时返回false
        /// </summary>
        public bool RebuildIndex(params string[] columns)
        {
            // Accepts names in separate arguments, comma-joined, or both; see SplitColumns.
            string[] cols = SplitColumns(columns);
            IList<string> existing = GetColumns();
            // An empty column list or any unknown column returns false and leaves the existing
            // index under that name unchanged.
            if (cols.Length == 0 || cols.Any(o => !existing.Contains(o)))
            {
                return false;
            }
            var index = new Dictionary<string, List<DynamicModel>>();
            foreach (DynamicModel row in this.Where(o => o != null))
            {
                // Values are compared as text through SystemFunctionLibrary.ValueToText. A missing
                // key becomes null, which IndexKey encodes differently from empty text.
                string key = IndexKey(cols.Select(o => row.ContainsKey(o) ? SystemFunctionLibrary.ValueToText(row[o]) : null));
                List<DynamicModel> rows;
                if (!index.TryGetValue(key, out rows))
                {
                    rows = new List<DynamicModel>();
                    index[key] = rows;
                }
                rows.Add(row);
            }
            // Stored under the normalized names, so " Width , Finish " and "Width,Finish" share
            // one index.
            _indexes[string.Join(",", cols)] = index;
            return true;
        }

        /// <summary>
        /// Reports only whether an index exists for these columns; it does not build one.
        /// </summary>
        public bool IndexFind(string[] columns)
        {
            return _indexes.ContainsKey(string.Join(",", SplitColumns(columns)));
        }

        /// <summary>
        /// 通过索引查找各列的值（文本）等于 values 的行
        /// </summary>
        public List<DynamicModel> FindRowsByIndex(string[] columns, string[] values, bool firstOnly)
        {
            Dictionary<string, List<DynamicModel>> index;
            List<DynamicModel> rows;
            // values are not split on commas. There must be one value per column, written the way
            // ValueToText writes it, or the key will not match. A missing index gives an empty
            // result; no index is built on demand.
            if (values == null
                || !_indexes.TryGetValue(string.Join(",", SplitColumns(columns)), out index)
                || !index.TryGetValue(IndexKey(values), out rows))
            {
                return new List<DynamicModel>();
            }
            // Returns a new list, so callers can change the result without touching the index, but
            // the rows themselves are shared. firstOnly takes the earliest match in list order.
            return firstOnly ? rows.Take(1).ToList() : new List<DynamicModel>(rows);
        }

        public override string ToString()
        {
            var json = new JObject();
            json["Columns"] = new JArray(GetColumns());
            // GetColumns runs before the rows are serialized, so the Columns array also holds
            // every key seen in the rows. Null rows are written as JSON null.
            json["Rows"] = new JArray(this.Select(o => o == null ? (JToken)JValue.CreateNull() : JObject.FromObject(o)));
            return json.ToString(Formatting.None);
        }

        /// <summary>
        /// Drops null entries, splits on commas and trims each part. For example, ["A, B", null,
        /// "C"] gives ["A","B","C"]. Empty parts are removed before trimming, so a part made only
        /// of spaces survives as an empty name.
        /// </summary>
        private static string[] SplitColumns(string[] columns)
        {
            if (columns == null)
            {
                return new string[0];
            }
            return columns.Where(o => o != null)
                .SelectMany(o => o.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                .Select(o => o.Trim()).ToArray();
        }

        private static string IndexKey(IEnumerable<string> values)
        {
            return string.Join("\u001F", values.Select(o => o ?? "\u0000"));
        }
    }
}
