namespace Jalnovik.EDS.ExcelAddIn.Core
{
    public static class XTraceCore
    {
        /// <summary>
        /// 宿主公共函数：把键值对写入全局参数（SetGlobalParaByList），与 FunctionId 的ID同类
        /// </summary>
        public const int LANGUAGE_PACKAGE_VALUE_TO_GLOBAL_FUNCTION = 3;
    }
}
