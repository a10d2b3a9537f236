using System;

namespace VelvaTo.Core.Models
{
    /// <summary>
    /// A row of the database program's TenderName table.
    /// </summary>
    public class TenderName
    {
        public int TenderID { get; set; }
        public string LanguageID { get; set; }
        public string Description { get; set; }
        public int WorkstationID { get; set; }
        public int SessionID { get; set; }
        public int UserAlt { get; set; }
        public DateTime? DtAlt { get; set; }
        public double HrAlt { get; set; }
    }
}
