using System.Net;

namespace VelvaTo.Core.Helpers
{
    /// <summary>
    /// A status with a message (a text or an exception).
    /// </summary>
    public class SmartResponseObj
    {
        public HttpStatusCode Status { get; set; }
        public object Message { get; set; }
    }
}
