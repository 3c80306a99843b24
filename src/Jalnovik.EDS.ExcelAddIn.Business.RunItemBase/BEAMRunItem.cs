/*
 * Base for run items whose type is BEAMRunItem. Excute calls ComputePNO, ComputeInternalParameter,
 * SelectSubPart, SetCADTitleInfo and SetCADInfo in that order, then sets RelevanceModel to true.
 * CheckLimitation defaults to false and is never called by this pipeline, so no limitation check
 * can stop it.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// 计算型BOM的RunItem类型
    /// </summary>
    public abstract class BEAMRunItem : CRunItemBase
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.BEAMRunItem;
        }

        public virtual bool CheckLimitation()
        {
            return false;
        }

        /// <summary>
        /// 计算
        /// </summary>
        public virtual void ComputeInternalParameter()
        {}

        /// <summary>
        /// 选择
        /// </summary>
        public virtual void SelectSubPart()
        {}

        public override void Excute()
        {
            ComputePNO();
            ComputeInternalParameter();
            SelectSubPart();
            SetCADTitleInfo();
            SetCADInfo();
            RelevanceModel = true;
        }
    }
}
