namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model for Shift4 Receipt item
    /// </summary>
    public class Shift4ReceiptItem
    {
        public string key { get; set; }

        public string printName { get; set; }

        public string printValue { get; set; }
    }
}
