namespace VelvaTo.Core.Models
{
    /// <summary>
    /// A licence as the licence server returns it and as it is kept locally (JSON).
    /// </summary>
    public class License
    {
        public string Key { get; set; }
        public string Status { get; set; }
        public int ErrorCode { get; set; }
        public string Productname { get; set; }
        public string ProductID { get; set; }
    }
}
