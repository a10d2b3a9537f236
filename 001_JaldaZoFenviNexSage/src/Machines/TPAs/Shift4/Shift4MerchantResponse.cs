/*
 * Models the Shift4 merchant lookup response: a result list, each entry holding a timestamp and a
 * merchant whose card types may carry voice-center account and phone details.
 */
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4MerchantResponse
    {
        public List<Shift4MerchantResult> result { get; set; }
    }

    public class Shift4MerchantResult
    {
        public string dateTime { get; set; }
        public Shift4Merchant merchant { get; set; }
    }

    public class Shift4Merchant
    {
        public string mid { get; set; }
        public string name { get; set; }
        public string industry { get; set; }
        public string defaultCurrency { get; set; }  
        /// <summary>
        /// cardTypes has no initializer, so it is null unless it is set.
        /// </summary>
        public List<Shift4MerchantCardType> cardTypes { get; set; }
    }

    public class Shift4MerchantCardType
    {
        public string type { get; set; }
        public Shift4VoiceCenter voiceCenter { get; set; }
    }

    public class Shift4VoiceCenter
    {
        public string accountNumber { get; set; }
        public string phoneNumber { get; set; }
    }
}
