/*
 * Holds the computed result of one run item: a list of BomItem rows, FM rows, several named
 * parameter dictionaries and scalar size and weight values, together with a standard flag and the
 * reasons that flag was cleared. A caller creates a row with NewBomItem, which clears ChildSuff.
 * ChildSuff may then be set again, for example by EBomRunItem.SelectCurSubPartSuffix. AddBomItem
 * then writes that suffix into the row's Material before storing the row. SetStandard and
 * CheckValueUnstandard never set IsStandard back to true.
 */
using System;
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    [Serializable]
    public class BomBase
    {
        public Dictionary<string, string> NotInRangeDic;

        public List<FMItem> FMItem = new List<FMItem>();

        public string ChildSuff;

        /// <summary>
        /// Starts as standard and creates the parameter dictionaries, the output property list and
        /// the row list. NotInRangeDic is not created here and stays null until it is assigned.
        /// </summary>
        public BomBase(CRunItemBase itemBase)
        {
            IsStandard = true;
            ItemBase = itemBase;
            OutputParaList = new SerializableDictionary<string, string>();
            Items = new SerializableDictionary<string, string>();
            TableParamListContainer = new SerializableDictionary<string, SerializableDictionary<string, string>>();
            InputParamList = new SerializableDictionary<string, string>();
            InternalParamList = new SerializableDictionary<string, string>();
            SystemParamList = new SerializableDictionary<string, string>();
            ParamFlags = new SerializableDictionary<string, string>();
            ParamRemarks = new SerializableDictionary<string, List<string>>();
            OutputPropertyList = new List<DbPropertyInfo>();
            Bom = new List<BomItem>();
        }

        public Guid? PartGuid { get; set; }

        public CRunItemBase ItemBase;
        public UnStandardReasons UnStandardReasons = new UnStandardReasons();

        public virtual BomItem NewBomItem()
        {
            ChildSuff = String.Empty;
            return new BomItem(this) {Qty = 1};
        }

        public void AddFMItem(FMItem fmItem)
        {
            FMItem.Add(fmItem);
        }


        public void AddBomItem(BomItem item)
        {
            // A non-empty ChildSuff overwrites whatever Material the row had. It keeps applying to
            // every row added until the next NewBomItem call clears it.
            if (!String.IsNullOrEmpty(ChildSuff))
                item.Material = ChildSuff;
            Bom.Add(item);
        }

        /// <summary>
        /// A true flag does nothing. A false flag clears IsStandard and records the code once under
        /// a null key, so repeated calls with the same code add nothing.
        /// </summary>
        public void SetStandard(bool b, int reason)
        {
            if (!b)
            {
                IsStandard = false;
                if (!UnStandardReasons.HasReason(reason))
                    UnStandardReasons.Add(null, reason);
            }
        }

        /// <summary>
        /// Works like the two-argument form but passes ars along with the reason. When the code is
        /// already recorded, the new arguments are dropped.
        /// </summary>
        public void SetStandard(bool b, int reason, params string[] ars)
        {
            if (!b)
            {
                IsStandard = false;
                if (!UnStandardReasons.HasReason(reason))
                    UnStandardReasons.Add(null, reason, ars);
            }
        }

        /// <summary>
        /// Creates the named inner dictionary on first use, so callers need not register memberName
        /// beforehand.
        /// </summary>
        public void AddToTableParamListContainer(string memberName, string itemKey, string itemValue)
        {
            if (!TableParamListContainer.ContainsKey(memberName))
            {
                TableParamListContainer.Add(memberName, new SerializableDictionary<string, string>());
            }
            TableParamListContainer[memberName].Add(itemKey, itemValue);
        }

        /// <summary>
        /// Empties only the row list. Parameters, FM rows, IsStandard and the recorded reasons are
        /// kept.
        /// </summary>
        public void Clear()
        {
            Bom.Clear();
        }

        /// <summary>
        /// Optional test applied to Weight. When it is null, CheckValueUnstandard skips the weight
        /// check.
        /// </summary>
        public Func<double?, bool> CheckWeihtRangeFuc;

        public bool IsStandard { get; set; }
        public SerializableDictionary<string, string> OutputParaList { get; set; }
        public string ColorStyle { get; set; }
        public string CostType { get; set; }
        public double? L { get; set; }
        public double? NL { get; set; }
        public double? NW { get; set; }
        public double? W { get; set; }
        public string K { get; set; }
        public double? L_ { get; set; }
        public double? T_ { get; set; }
        public double? W_ { get; set; }
        public double? BCMat { get; set; }
        public double? Weight { get; set; }
        public string RoutingNo { get; set; }
        public SerializableDictionary<string, string> InputParamList { get; set; }
        public SerializableDictionary<string, string> InternalParamList { get; set; }
        public SerializableDictionary<string, List<string>> ParamRemarks { get; set; }
        public SerializableDictionary<string, string> SystemParamList { get; set; }
        public SerializableDictionary<string, string> ParamFlags { get; set; }
        public List<BomItem> Bom { get; set; }

        public SerializableDictionary<string, string> Items { get; set; }

        public SerializableDictionary<string, SerializableDictionary<string, string>> TableParamListContainer { get; set; }

        public IList<DbPropertyInfo> OutputPropertyList { get; set; }

        /// <summary>
        /// Null values pass every test here because IsZeroOrMinus treats null as valid. For
        /// example, Qty 0 records QtyIsError, W_ of -2 records WTLError, and a Weight the delegate
        /// rejects records WeightError.
        /// </summary>
        public void CheckValueUnstandard(BomItem bomItem)
        {
            if (bomItem != null && IsZeroOrMinus(bomItem.Qty))
                SetStandard(false, (int)BomTableComputeResult.QtyIsError);
            if (IsZeroOrMinus(this.W_) || IsZeroOrMinus(this.T_) || IsZeroOrMinus(this.L_))
                SetStandard(false, (int)BomTableComputeResult.WTLError);
            if (this.CheckWeihtRangeFuc != null && !this.CheckWeihtRangeFuc(this.Weight))
                SetStandard(false, (int)BomTableComputeResult.WeightError);
        }

        /// <summary>
        /// Null gives false, so a missing value is not treated as an error. 0 and -0.5 give true;
        /// 0.01 gives false.
        /// </summary>
        public static bool IsZeroOrMinus(double? dValue)
        {
            if (dValue == null)
                return false;
            if (dValue <= 0)
                return true;
            return false;
        }
    }
}
