/*
 * Base for ODS run items, reported as ODSRun and extended by the costing, FM, FMX and PBOM
 * subclasses. Excute computes internal parameters. If CheckLimitation reports a breach, it marks
 * the BOM non-standard and, unless IgnoreLimitCheck is set, shows parameter values and stops.
 * Otherwise it selects subparts, runs ComputeFM, and then runs the CAD title and CAD info steps.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    public abstract class ODSRunItem : CRunItemBase
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.ODSRun;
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
            ComputeFM();
            SetCADTitleInfo();
            SetCADInfo();
        }
    }
}
