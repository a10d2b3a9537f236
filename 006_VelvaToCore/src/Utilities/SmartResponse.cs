/*
 * Builds a result in place: each method sets Status, Data and Message on this instance and returns
 * it, so a call can follow straight after new SmartResponse(). The failure methods differ only in
 * the HTTP status they pass and whether they pass an id. All of them go through Failed, which
 * stores the error as a JSON object.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace VelvaTo.Core.Utilities
{
    /// <summary>
    /// The result of an operation: an HTTP status, the data (or the error as a JSON object) and a message.
    /// </summary>
    public class SmartResponse
    {
        public HttpStatusCode Status { get; set; }
        public object Data { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// OK, with the data converted to JSON by the default serializer.
        /// </summary>
        public SmartResponse OkWithoutSerializer(object data)
        {
            Status = HttpStatusCode.OK;
            // Null data is stored as a JSON null token, so Data is never a null reference after
            // this call.
            Data = data == null ? JValue.CreateNull() : JToken.FromObject(data);
            Message = string.Empty;
            return this;
        }

        public SmartResponse GetFailed(string entity, string message)
        {
            return Failed(HttpStatusCode.BadRequest, entity, null, message);
        }

        public SmartResponse GetFailed(string entity, string id, string message)
        {
            return Failed(HttpStatusCode.BadRequest, entity, id, message);
        }

        public SmartResponse PostFailed(string entity, string message = "")
        {
            return Failed(HttpStatusCode.BadRequest, entity, null, message);
        }

        public SmartResponse PostForbidden(string entity, string message)
        {
            return Failed(HttpStatusCode.Forbidden, entity, null, message);
        }

        public SmartResponse NotFound(string entity, string id)
        {
            return Failed(HttpStatusCode.NotFound, entity, id, string.Empty);
        }

        public SmartResponse DeleteFailed(string entity, string id, string message = "")
        {
            return Failed(HttpStatusCode.BadRequest, entity, id, message);
        }

        private SmartResponse Failed(HttpStatusCode status, string entity, string id, string message)
        {
            var error = new JObject
            {
                ["entity"] = entity,
                ["message"] = message ?? string.Empty
            };
            // A null or empty id leaves the key out, e.g. GetFailed("Item", "bad") gives status
            // 400 and {"entity":"Item","message":"bad"} with no id.
            if (!string.IsNullOrEmpty(id))
                error["id"] = id;

            Status = status;
            Data = error;
            // Message repeats the error's message outside the JSON, with null turned into an empty
            // string.
            Message = message ?? string.Empty;
            return this;
        }
    }
}
