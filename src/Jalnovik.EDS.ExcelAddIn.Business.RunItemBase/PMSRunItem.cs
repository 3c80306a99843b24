/*
 * Base for run items whose type is PMSRunItem. Excute computes internal parameters, checks
 * limitations and selects subparts, and never calls the CAD or FM steps. When CheckLimitation
 * returns true, the BOM is marked non-standard. Unless IgnoreLimitCheck is set, it then shows
 * parameter values through SetParaValueShow and stops before SelectSubPart.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    ///  PM设计表RunItem
    /// </summary>
    public abstract class PMSRunItem:CRunItemBase
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.PMSRunItem;
        }

        public virtual bool CheckLimitation()
        {
            return false;
        }

        /// <summary>
        /// 计算
        /// </summary>
        public virtual void ComputeInternalParameter()
        { }

        /// <summary>
        /// 选择
        /// </summary>
        public virtual void SelectSubPart()
        { }

        public override void Excute()
        {
            ComputeInternalParameter();

            if (CheckLimitation())
            {
                Bom.SetStandard(false, UNSTANDARD_CHECKLIMITATION);

                if (!IgnoreLimitCheck)
                {
                    SetParaValueShow();
                    return;
                }
            }

            SelectSubPart();
        }
    }
}
