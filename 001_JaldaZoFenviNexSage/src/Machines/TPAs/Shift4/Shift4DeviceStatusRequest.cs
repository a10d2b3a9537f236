/*
 * Request body for a Shift4 device status query; device is left out of the JSON when null.
 */
using Newtonsoft.Json;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4DeviceStatusRequest
    {
        public string dateTime { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Shift4Device device { get; set; }
    }
}
