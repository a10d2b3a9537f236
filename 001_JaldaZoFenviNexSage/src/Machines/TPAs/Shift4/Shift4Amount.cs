using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model of amount info
    /// </summary>
    public class Shift4Amount
    {
        /// <summary>
        /// Gets or sets the total value of amount
        /// </summary>
        private decimal totalValue;
        public decimal total
        {
            get { return totalValue; }
            set { totalValue = value; }
        }

        /// <summary>
        /// Gets or sets the Tax value of amount
        /// </summary>
        private decimal taxValue;
        public decimal tax
        {
            get { return taxValue; }
            set { taxValue = value; }
        }

        /// <summary>
        /// Gets or sets the tip value of amount
        /// </summary>
        private decimal? tipValue;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public decimal? tip
        {
            get { return tipValue; }
            set { tipValue = value; }
        }
    }
}
