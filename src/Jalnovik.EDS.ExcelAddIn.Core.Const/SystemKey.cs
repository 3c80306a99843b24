/*
 * Holds a case-insensitive NA check and the database parameter types; IsNA is false for null and
 * ignores surrounding spaces, so " na " counts.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Const
{
    public static class SystemKey
    {
        /// <summary>
        /// 是否为NA（不区分大小写）
        /// </summary>
        public static bool IsNA(string value)
        {
            return value != null && value.Trim().ToUpper() == "NA";
        }
    }

    /// <summary>
    /// 属性在数据库中的参数类型
    /// </summary>
    public enum DbDataType
    {
        Output = 3,
        Constant = 4,
    }
}
