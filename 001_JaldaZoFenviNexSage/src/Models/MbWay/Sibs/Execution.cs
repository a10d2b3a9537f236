/*
 * Start and end timestamps of a processing step. Both are non-nullable, so a missing field reads
 * as DateTime.MinValue.
 */
using Newtonsoft.Json;
using System;

namespace JaldaZo.FenviNex.Sage.Models.MbWay.Sibs
{
    public class Execution
    {
        private DateTime startTime;
        private DateTime endTime;

        [JsonProperty("startTime")]
        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        [JsonProperty("endTime")]
        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }
    }
}
