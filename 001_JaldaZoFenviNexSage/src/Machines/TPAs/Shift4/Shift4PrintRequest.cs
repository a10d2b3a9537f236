using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    /// <summary>
    /// Model for Shift4PrintRequest
    /// </summary>
    public class Shift4PrintRequest
    {
        /// <summary>
        /// Gets or sets the DateTime value of print request
        /// </summary>
        private string dateTimeValue;

        /// <summary>
        /// Gets or sets the Receipt list
        /// </summary>
        private List<Shift4PrintLine> receiptValue;
        public string dateTime
        {
            get { return dateTimeValue; }
            set { dateTimeValue = value; }
        }
        public List<Shift4PrintLine> receipt
        {
            get { return receiptValue; }
            set { receiptValue = value; }
        }

        /// <summary>
        /// Gets or sets the Device info
        /// </summary>
        private Shift4.Shift4Device deviceInfoValue;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4.Shift4Device device
        {
            get { return deviceInfoValue; }
            set { deviceInfoValue = value; }
        }
    }

    public class Shift4PrintLine
    {
        /// <summary>
        /// Gets or sets the Print Text
        /// </summary>
        private string printLine;

        private string keyValue = "Shift4_PrintLineKey";
        public string key
        {
            get { return keyValue; }
            set { keyValue = value; }
        }
        public string printValue
        {
            get { return printLine; }
            set { printLine = value; }
        }
    }
}
