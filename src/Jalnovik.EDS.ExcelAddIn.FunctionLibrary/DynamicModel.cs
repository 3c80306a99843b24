/*
 * Represents one list row as a case-sensitive map from column name to value; ToDictionary returns
 * a new dictionary holding the same entries, so the value objects are shared.
 */
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.FunctionLibrary
{
    /// <summary>
    /// 列表（EpdList）中的一行：列名到值
    /// </summary>
    public class DynamicModel : Dictionary<string, object>
    {
        public DynamicModel()
        {
        }

        public DynamicModel(IDictionary<string, object> values)
            : base(values)
        {
        }

        public Dictionary<string, object> ToDictionary()
        {
            return new Dictionary<string, object>(this);
        }
    }
}
