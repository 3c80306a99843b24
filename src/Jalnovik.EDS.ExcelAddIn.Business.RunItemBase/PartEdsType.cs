/*
 * Groups the plain integer codes used to classify parts and BOM data: a part's EDS type, how a
 * part was created, the child type of a BOM entry, and the property ids that need special
 * handling. They are const int fields rather than enums, so any int can be passed where one is
 * expected. Only SpecialPropId offers a membership check.
 */
namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    /// <summary>
    /// Values run from -1 for unknown up to 3, with PET_CODS set apart at 100.
    /// </summary>
    public class PartEdsType
    {
        /// <summary>
        /// 随机附件
        /// </summary>
        public const int PET_CODS = 100;

        /// <summary>
        /// 标准计算得到
        /// </summary>
        public const int PET_Standard_Calc = 3;

        /// <summary>
        /// 标准
        /// </summary>
        public const int PET_Standard = 2;

        /// <summary>
        /// 参数化
        /// </summary>
        public const int PET_Parameterized = 1;

        /// <summary>
        /// 非标
        /// </summary>
        public const int PET_UnStandard = 0;

        /// <summary>
        /// 未知
        /// </summary>
        public const int PET_UnKnown = -1;
    }

    public class PartCreateType
    {
        /// <summary>
        /// 根据图号标准件
        /// </summary>
        public const int PCT_MRNO = 1;

        /// <summary>
        /// 材料后缀标准件
        /// </summary>
        public const int PCT_MatSuffix = 2;

        /// <summary>
        /// PBOM标准件
        /// </summary>
        public const int PCT_PBom = 3;

        /// <summary>
        /// PCT_Unknown is 4, directly after the three basic creation kinds. The codes below
        /// evaluate to 5120, 5140, 6120, 6140, 7140, 8140, 7120 and 8120 in declaration order. The
        /// ODS names end in 120 and the EBOM names end in 140.
        /// </summary>
        public const int PCT_Unknown = 4;

        #region 这一部分跟表格库有关系。改动一次，需要双方确认 refer by PartSelect

        /// <summary>
        /// PBOM标准件--AAA
        /// </summary>
        public const int PCT_PBOM_WITHODSASM = 5000 + 120; //里程碑性固有标识符加类型

        /// <summary>
        /// PBOM标准件--EEA
        /// </summary>
        public const int PCT_PBOM_WITHEBOMASM = 5000 + 140; //里程碑性固有标识符加类型

        /// <summary>
        /// PBOM标准件--AAB
        /// </summary>
        public const int PCT_PBOM_WITHODSENTER = 6000 + 120;

        /// <summary>
        /// PBOM标准件--EEB
        /// </summary>
        public const int PCT_PBOM_WITHEBOMENTER = 6000 + 140;

        /// <summary>
        /// PBOM标准件--EEC
        /// </summary>
        public const int PCT_PBOM_WITHEBOMWSC = 7000 + 140;

        /// <summary>
        /// PBOM标准件--EED
        /// </summary>
        public const int PCT_PBOM_WITHEBOMEC = 8000 + 140;

        /// <summary>
        /// PBOM标准件--AAC
        /// </summary>
        public const int PCT_PBOM_WITHODSWSC = 7000 + 120;

        /// <summary>
        /// PBOM标准件--AAD
        /// </summary>
        public const int PCT_PBOM_WITHODSEC = 8000 + 120;

        #endregion
    }

    /// <summary>
    /// Two child kinds, 0 and 1, distinguishing design drawings from POM drawings.
    /// </summary>
    public class BomInfoChildType
    {
        /// <summary>
        /// 设计配图
        /// </summary>
        public const int BICT_DESIGN = 0;

        /// <summary>
        /// POM配图
        /// </summary>
        public const int BICT_POM = 1;
    }

    /// <summary>
    /// Part_ ids sit in the 2000 range and Bom_ ids in the 3000 range.
    /// </summary>
    public class SpecialPropId
    {
        public const int Part_InputParam = 2003;
        public const int Part_InternalParam = 2006;
        public const int Part_SystemParam = 2004;
        public const int Part_UnStandardReason = 2013;
        public const int Part_EdsType = 2002;
        public const int Part_CreatedType = 2012;
        public const int Part_PartNumber = 2000;
        public const int Part_DrawingNo = 2001;
        public const int Part_SourceNumber = 2125;

        public const int Bom_PartNumber = 3000;
        public const int Bom_DrawingNumber = 3001;
        public const int Bom_EdsType = 3012;
        public const int Bom_ChildType = 3010;
        public const int Bom_UnStandardReason = 3011;


        /// <summary>
        /// True only for the six Part_ ids listed, e.g. 2003 or 2013. Part_PartNumber 2000,
        /// Part_DrawingNo 2001, Part_SourceNumber 2125 and every Bom_ id give false.
        /// </summary>
        public static bool IsSpecialPropId(int propId)
        {
            switch (propId)
            {
                case Part_InputParam:
                case Part_InternalParam:
                case Part_SystemParam:
                case Part_UnStandardReason:
                case Part_EdsType:
                case Part_CreatedType:
                    return true;
                default:
                    return false;
            }
        }
    }
}
