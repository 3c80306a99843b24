/*
 * Base for run items whose type is EAPartRunItem. Excute runs ComputePNO, internal parameters,
 * subpart selection, the CAD title step and the CAD info step. It leaves RelevanceModel untouched.
 * CheckLimitation is declared with a false default but is never consulted here.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// DrawingRun EA标准件RI
    /// </summary>
    public abstract class EAPartRunItem : CRunItemBase
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.EAPartRunItem;
        }

        public virtual bool CheckLimitation()
        {
            return false;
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
            ComputePNO();
            ComputeInternalParameter();

            SelectSubPart();
            SetCADTitleInfo();
            SetCADInfo();
        }
        #endregion
    }
}
