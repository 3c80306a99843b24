/*
 * ODSRunItem subclass that keeps the inherited Excute pipeline and only reports CostingItem as its
 * type.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public abstract class CPriceRunItem : ODSRunItem
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.CostingItem;
        }
    }
}
