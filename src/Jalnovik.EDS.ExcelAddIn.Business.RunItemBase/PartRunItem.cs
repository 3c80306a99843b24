/*
 * Base for run items whose type is PartRunItem. Excute runs ComputeInternalParameter,
 * SelectSubPart, SetCADTitleInfo and SetCADInfo in that order, with no ComputePNO step and no
 * limitation check. Both hooks are empty by default, so a subclass overrides only the steps it
 * needs.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// DrawingRun Part RI
    /// </summary>
    public abstract class PartRunItem : CRunItemBase
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.PartRunItem;
        }

        #region 计算Part的时候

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
            ComputeInternalParameter();
            SelectSubPart();
            SetCADTitleInfo();
            SetCADInfo();
        }
        #endregion
    }
}
