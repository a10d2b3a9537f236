/*
 * Maps a monetary amount to JSON as a decimal value and a currency string.
 */
using Newtonsoft.Json;
using System;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class Amount
    {
        private decimal mbwayAmountValue;
        private string mbwayAmountCurrency;
        [JsonProperty("value")]
        public decimal Value
        {
            // Only reads are rounded; the stored value keeps full precision. Math.Round uses
            // banker's rounding here, so 10.005 reads as 10.00 and 10.015 as 10.02.
            get { return Math.Round(mbwayAmountValue, 2); }
            set { mbwayAmountValue = value; }
        }

        [JsonProperty("currency")]
        public string Currency
        {
            get { return mbwayAmountCurrency; }
            set { mbwayAmountCurrency = value; }
        }
    }
}
