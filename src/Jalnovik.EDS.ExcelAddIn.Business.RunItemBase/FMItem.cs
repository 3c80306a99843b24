/*
 * Serializable record of one FM row, gathered on a BomBase through AddFMItem. Every field is a
 * string, including ID, ToCount and Order. Sorting on Order as text therefore puts 10 before 2.
 */
using System;

namespace Jalnovik.EDS.ExcelAddIn.Business.RunItemBase
{
    [Serializable]
    public class FMItem
    {
        //作图序号
        public string ID { get; set; }

        //对应图号 
        public string DrawingNo { get; set; }

        public string ChildPartNo { get; set; }

        public string Description { get; set; }

        public string TotalRange { get; set; }

        public string VolumeScale { get; set; }

        public string PackBox { get; set; }

        public string MainPart { get; set; }

        public string ToPackNo { get; set; }

        public string ToCount { get; set; }

        public string Remark { get; set; }

        //FM资料图号
        public string FMDrawingNo { get; set; }

        public string Order { get; set; }
    }
}
