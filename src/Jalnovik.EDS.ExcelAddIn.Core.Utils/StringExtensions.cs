/*
 * Recognises the affirmative words YES, Y, TRUE, 1 and 是 after trimming and upper-casing; null and
 * every other text count as not yes.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// YES、Y、TRUE、1、是（不区分大小写）
        /// </summary>
        public static bool IsYES(this string value)
        {
            if (value == null)
            {
                return false;
            }
            string upper = value.Trim().ToUpper();
            return upper == "YES" || upper == "Y" || upper == "TRUE" || upper == "1" || upper == "是";
        }
    }
}
