/*
 * Looks up localized strings from the embedded LanguageStrings resources; GetString uses the
 * current UI culture and returns null for a key that no resource set contains.
 */
using System.Resources;

namespace Velririx.EDS.ExcelAddIn.LanguagePackage
{
    /// <summary>
    /// 语言字符串，来自程序集中嵌入的 LanguageStrings.resx
    /// </summary>
    public static class LanguageHelper
    {
        private static readonly ResourceManager Resources =
            new ResourceManager("Velririx.EDS.ExcelAddIn.LanguagePackage.LanguageStrings", typeof(LanguageHelper).Assembly);

        public static string GetString(string key)
        {
            return Resources.GetString(key);
        }
    }
}
