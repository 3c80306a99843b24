/*
 * Base for run items whose type is CalculationODSRun. Subclasses must supply
 * ComputeInternalParameter. Excute follows it with the SaveAllParaListToBom hook, which does
 * nothing by default, and then reports accumulated lookup timing. GetResult returns the inherited
 * Bom, and GetOutputPropertyList returns null.
 */
using System;
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// 从底向上运算BOM的RunItem类型
    /// </summary>
    public abstract class CalculationODSRun : CRunItemBase
    {
        public abstract void ComputeInternalParameter();

        public virtual void SaveAllParaListToBom()
        {
        }

        public override RunItemType GetItemType()
        {
            return RunItemType.CalculationODSRun;
        }

        public override void Excute()
        {
            ComputeInternalParameter();
            SaveAllParaListToBom();

            // Both counters must be positive, which also prevents a division by zero in the
            // average. For example, 2500 ms over 10 lookups reports 2.5 s total, 10 times and 250
            // ms average through the runtime error event.
            if (_findSinleValueTotalCounts > 0 && _findSinleValueTotalMilliSecs > 0)
            {
                TriggerRuntimeErrorEvent(
                    new FunctionErrorEventArgs(String.Format(
                        "ListFindSingleValue---------Total:{0}s  Times:{1}   Averange:{2}ms",
                        _findSinleValueTotalMilliSecs/1000d,
                        _findSinleValueTotalCounts,
                        _findSinleValueTotalMilliSecs/_findSinleValueTotalCounts)));
            }
        }

        public override BomBase GetResult()
        {
            return Bom;
        }

        public override List<DbPropertyInfo> GetOutputPropertyList()
        {
            return null;
        }
    }
}
