/*
 * Base for run items whose type is RoutingCard. Excute only calls ComputeInternalParameter and
 * then SelectSubPart. Both are empty virtual hooks, so a subclass that overrides neither does
 * nothing when run.
 */
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// 工艺路线卡RunItem
    /// </summary>
    public abstract class RoutingRunItem:CRunItemBase
    {
        public override RunItemType GetItemType()
        {
            return RunItemType.RoutingCard;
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
            ComputeInternalParameter();
            SelectSubPart();
        }
    }
}
