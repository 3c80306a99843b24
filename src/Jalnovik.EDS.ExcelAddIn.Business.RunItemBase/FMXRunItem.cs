/*
 * ODSRunItem subclass whose only change is reporting FMX as its type.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public abstract class FMXRunItem : ODSRunItem
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.FMX;
        }
    }
}
