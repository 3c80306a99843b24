/*
 * Represents one BOM row linked to its owning BomBase. It carries part and drawing numbers,
 * quantity, material and free-form parameter dictionaries, plus its own standard flag and reasons.
 * ComputePartNumber finalises the row. It refuses rows already marked non-standard and rows with
 * certain marker values. It then looks up a missing drawing number through the owner's run item.
 * On success it appends Material to PartNumber. The owner link comes from the main constructor or
 * from SetBom, and it must be present before that lookup runs.
 */
using System;
using System.Xml.Serialization;
using Jalnovik.EDS.ExcelAddIn.FunctionLibrary;
using System.Linq;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    [Serializable]
    public class BomItem
    {
        /// <summary>
        /// Marked XmlIgnore, so an XML round trip does not carry the owner. Call SetBom before
        /// ComputePartNumber needs to look up a drawing number.
        /// </summary>
        [XmlIgnore] private BomBase _bom;

        /// <summary>
        /// Sets the defaults for a new row: standard, Qty 1, floor ISBOTTOM with id 1, and the
        /// DoorLessEspace door type.
        /// </summary>
        public BomItem(BomBase bom)
        {
            IsStandard = true;
            Items = new SerializableDictionary<string, string>();
            TableParamListContainer = new SerializableDictionary<string, SerializableDictionary<string, string>>();
            ParamList = new SerializableDictionary<string, string>();
            TempParams = new SerializableDictionary<string, object>();
            _bom = bom;
            this.DoorType = ElevatorDoorType.DoorLessEspace;
            this.Qty = 1;
            this.CurrentFloor = "ISBOTTOM";
            this.CurrentFloorId = 1;
        }

        /// <summary>
        /// Leaves every dictionary and the owner null. AddItem, GetItem and
        /// AddToTableParamListContainer throw NullReferenceException until those are assigned.
        /// </summary>
        public BomItem()
        {
        }

        public SerializableDictionary<string, string> ParamList { get; set; }
        public int ID { get; set; }
        public string PartNumber { get; set; }
        public string DrawingNumber { get; set; }
        public string Material { get; set; }
        public SerializableDictionary<string, object> TempParams { get; set; }
        public string DrawingFileType { get; set; }
        public int ParentFileType { get; set; }
        public double? Qty { get; set; }
        public string Code { get; set; }
        public string ReferencePartNumber { get; set; }
        public string PN { get; set; }
        public bool IsStandard { get; set; }
        public bool IsFixed { get; set; }
        public int DELETEID { get; set; }
        public string Remark { get; set; }
        public double OrderId { get; set; }
        public ElevatorDoorType DoorType { get; set; }
        public string TableType { get; set; }
        public string CurrentFloor { get; set; }
        public double Weight { get; set; }
        public double? CurrentFloorId { get; set; }
        public string BatchParaName { get; set; }
        public string LoopParaName { get; set; }
        public SerializableDictionary<string, string> Items { get; set; }
        public SerializableDictionary<string, SerializableDictionary<string, string>> TableParamListContainer { get; set; }
        public UnStandardReasons UnstandardReasons = new UnStandardReasons();

        public void AddItem(string key, string val)
        {
            Items.Add(key, val);
        }

        /// <summary>
        /// Unlike DbPropertyInfo, which checks ContainsKey first, this reads the key straight
        /// through the indexer.
        /// </summary>
        public string GetItem(string key)
        {
            return Items[key];
        }

        /// <summary>
        /// The null fourth argument cannot bind to int, so this call resolves to the single-string
        /// overload.
        /// </summary>
        public void SetStandard(bool b, string key, int reason)
        {
            SetStandard(b, key, reason, null);
        }

        /// <summary>
        /// Records args with the reason only when that key and code pair is not yet present.
        /// </summary>
        public void SetStandard(bool b, string key, int reason, int i, params string[] args)
        {
            if (!b)
            {
                IsStandard = false;
                if (!UnstandardReasons.HasReason(key, reason))
                    UnstandardReasons.Add(key, reason, args);
            }
        }

        public void SetStandard(bool b, string key, int reason, string args)
        {
            if (!b)
            {
                IsStandard = false;
                if (!UnstandardReasons.HasReason(key, reason))
                    UnstandardReasons.Add(key, reason, args);
            }
        }


        public void SetStandard(bool b, string key, int reason, string arg1, string arg2)
        {
            if (!b)
            {
                IsStandard = false;
                if (!UnstandardReasons.HasReason(key, reason))
                    UnstandardReasons.Add(key, reason, arg1, arg2);
            }
        }

        /// <summary>
        /// Unlike the other overloads, this one skips the HasReason check and passes no arguments.
        /// </summary>
        public void SetStandard(bool b, string key, BomTableComputeResult reason)
        {
            if (!b)
            {
                IsStandard = false;
                UnstandardReasons.Add(key, (int) reason);
            }
        }


        public void SetBom(BomBase bom)
        {
            _bom = bom;
        }

        /// <summary>
        /// Non-forcing form: a row already marked non-standard is not finished.
        /// </summary>
        public bool ComputePartNumber()
        {
            return ComputePartNumber(false);
        }

        /// <summary>
        /// Returns true only on the paths that reach the end. It can still return true after a
        /// missing drawing number has marked the row non-standard. Passing true skips only the
        /// first check; the Qty and PN checks still apply.
        /// </summary>
        public bool ComputePartNumber(bool forceSelectOneResult)
        {
            // A non-standard row never gets its Material appended. A NoMatch reason, or
            // MatchSizeError on a TableType containing PN, blanks PartNumber. Otherwise trailing
            // underscores are removed, e.g. AB12__ becomes AB12.
            if (!IsStandard && !forceSelectOneResult)
            {
                if (this.UnstandardReasons.Any(o =>
                {
                    return o.Value == (int) BomTableComputeResult.NoMatch
                           // SR0023156 bug#Bug 43615 - 更改件选择了更换后的PN
                           || (o.Value == (int) BomTableComputeResult.MatchSizeError
                               && !string.IsNullOrEmpty(TableType) && TableType.Contains("PN"));
                }))
                    PartNumber = "";
                else
                    PartNumber = PartNumber.TrimEnd('_');
                if(PN == "_")
                    SetStandard(false, "pn = _", (int)BomTableComputeResult.PNError);
                return false;
            }
            // A Qty of exactly -9999 is reset to 0 and recorded as QT_IS__ before any number is
            // built.
            if (this.Qty == -9999)
            {
                this.Qty = 0;
                SetStandard(false, "qt = _", (int)BomTableComputeResult.QT_IS__);
                return false;
            }
            if (PN == "_")
            {
                SetStandard(false, "pn = _", (int) BomTableComputeResult.PNError);
                return false;
            }
            //使用pn和part no结合找图号
            if (String.IsNullOrEmpty(DrawingNumber))
            {
                //SR0027775 新建件组件不能找到图号
                //bug#44802 - 新建件组件不能找到图号
                string partNo =PartNumber;
                // Joins the two parts with underscores trimmed where they meet. For example,
                // PartNumber AB12_ with PN _03 gives AB1203. This joined value is used only for
                // the lookup; PartNumber itself keeps its underscore.
                if (!String.IsNullOrEmpty(PN))
                {
                    // NCPBOM-10392 在产品BOM计算表中，组件的PartNo和件号达成的PartNo不一致，导致无法编制对应的FM
                    partNo = PartNumber.TrimEnd('_') + PN.TrimStart('_');
                }
                // The lookup happens only when the owner's run item supplies GetDrawingNo.
                // Otherwise DrawingNumber stays empty and no reason is recorded.
                if (_bom.ItemBase.GetDrawingNo != null)
                {
                    //SR00022002 可编辑图号内容
                    var drawingNumber = _bom.ItemBase.GetDrawingNo(partNo);
                    if (String.IsNullOrEmpty(drawingNumber))
                        SetStandard(false, "FindDrawingNo", (int) BomTableComputeResult.NoDrawingNumber);

                    // Assigned even when the lookup returns empty, so a later call will try the
                    // lookup again.
                    DrawingNumber = drawingNumber;
                }

            }
            // Reached only on the success path. For example, AB12_ with Material M becomes AB12_M.
            // A second successful call appends Material again.
            PartNumber += Material;
            return true;
        }

        /// <summary>
        /// Same behaviour as the BomBase helper, but applied to this row's own container.
        /// </summary>
        public void AddToTableParamListContainer(string memberName, string itemKey, string itemValue)
        {
            if (!TableParamListContainer.ContainsKey(memberName))
            {
                TableParamListContainer.Add(memberName, new SerializableDictionary<string, string>());
            }
            TableParamListContainer[memberName].Add(itemKey, itemValue);
        }
    }
}
