/*
 * Base for run items whose type is EBomRunItem, adding material-suffix helpers to the shared
 * pipeline. Excute runs ComputePNO and internal parameters. After a failed limitation check it
 * stops unless IgnoreLimitCheck is set; otherwise it goes on to subpart selection and the CAD
 * steps. SelectCurSubPartSuffix maps a parent suffix to its child suffix and stores it in
 * Bom.ChildSuff. AddBomItem then writes that suffix into each added row's Material.
 */
using System;
using System.Linq;
using Velririx.EDS.ExcelAddIn.LanguagePackage;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// 计算型BOM的RunItem类型
    /// </summary>
    public abstract class EBomRunItem : CRunItemBase
    {
        //整理老代码中材料后缀子件计算方法
        public virtual string SelectCurSubPartSuffix(string curParentSuffix, string parentMatSuffix, string childMatSuffix)
        {
            if (string.IsNullOrWhiteSpace(curParentSuffix) || string.IsNullOrWhiteSpace(parentMatSuffix) || childMatSuffix == null)
                return string.Empty;
            // The two lists pair up by position. Empty entries are kept, so A,,B counts as three
            // entries.
            var allParentSuffix = parentMatSuffix.Split(',').Select(p => p.Trim()).ToList();
            var allChildSuffix = childMatSuffix.Split(',').Select(p => p.Trim()).ToList();
            if (allChildSuffix.Count != allParentSuffix.Count)//两者数量必须相同
                throw new Exception(LanguageHelper.GetString("EBom_WriteParentMatSuffixAnfChildMatSuffixDataAsymmetric"));

            // Takes the first exact, case-sensitive match. For example, B in A, B, C paired with
            // x, y, z selects y.
            var index = -1;
            bool b = false;
            foreach (var s in allParentSuffix)
            {
                index++;
                if (s == curParentSuffix)
                {
                    b = true;
                    break;
                }
            }
            if (b)
            {
                Bom.ChildSuff = allChildSuffix[index];
                return Bom.ChildSuff;
            }
            // With no match this returns empty but leaves Bom.ChildSuff as it was.
            return string.Empty;
        }

        public bool IsHaveMatSuffix(string matSuffixItem, string matSuffixs)
        {
            // Blank inputs count as a match. Otherwise entries are trimmed and compared exactly,
            // e.g. B in A, B gives true and b gives false.
            if(string.IsNullOrWhiteSpace(matSuffixItem) || string.IsNullOrWhiteSpace(matSuffixs))
                return true;
            return matSuffixs.Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).Contains(matSuffixItem);
        }

        public override RunItemType GetItemType()
        {
            return RunItemType.EBomRunItem;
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

            // When the check fails, the BOM is marked non-standard even if IgnoreLimitCheck lets
            // the run continue.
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
            SetCADTitleInfo();
            SetCADInfo();
        }
    }
}
