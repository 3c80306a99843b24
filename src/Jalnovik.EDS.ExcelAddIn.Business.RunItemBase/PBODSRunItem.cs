/*
 * ODSRunItem subclass reporting PBOM as its type. Its pipeline, including the limitation check and
 * ComputeFM, is inherited unchanged.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// ODSRUN PBOM类型
    /// </summary>
    public abstract class PBODSRunItem : ODSRunItem
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.PBOM;
        }
    }
}
