using VelvaTo.Core.Controllers;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Interfaces;
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelvaTo.SQLite.Filters
{
    public class LogMetadata
    {
        public string RequestContentType { get; set; }
        public string RequestUri { get; set; }
        public string RequestMethod { get; set; }
        public DateTime? RequestTimestamp { get; set; }
        public string RequestBody { get; set; } = string.Empty;

        public string ResponseContentType { get; set; }
        public HttpStatusCode ResponseStatusCode { get; set; }

        public DateTime? ResponseTimestamp { get; set; }
    }

    public class CustomLogHandler : DelegatingHandler
    {
        private ISmartApp SmartApp;
        public CustomLogHandler(ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
        }

        /// <summary>
        /// Create the log to the API
        /// </summary>
        /// <param name="request">Request sent</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Task</returns>
        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Create and populate the log metadata container.
            var logMetadata = BuildRequestMetadata(request).Result;
            // Invoke the inner handler and await the response.
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

            // Update the log metadata container with the info from the response.
            logMetadata = BuildResponseMetadata(logMetadata, response);
            if (!request.RequestUri.ToString().ToLower().Contains("swagger"))
                await SendToLog(logMetadata);

            // Return the response.
            return response;
        }

        /// <summary>
        /// Initializes the log metadata container and populates it with request info.
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Info readed from request</returns>
        async Task<LogMetadata> BuildRequestMetadata(HttpRequestMessage request)
        {
            LogMetadata log = new LogMetadata
            {
                RequestMethod = request.Method.Method,
                RequestTimestamp = DateTime.Now,
                RequestUri = request.RequestUri.ToString(),
            };
            if (request.Content != null)
            {
                if (request.Method.Method.ToLower() == "post" || request.Method.Method.ToLower() == "patch")
                    log.RequestBody = await request.Content.ReadAsStringAsync() ?? string.Empty;
            }
            return log;
        }

        /// <summary>
        /// Updates the log metadata container with response info.
        /// </summary>
        /// <param name="logMetadata"></param>
        /// <param name="response"></param>
        /// <returns>Log info</returns>
        LogMetadata BuildResponseMetadata(LogMetadata logMetadata, HttpResponseMessage response)
        {
            logMetadata.ResponseStatusCode = response.StatusCode;
            logMetadata.ResponseTimestamp = DateTime.Now;
            logMetadata.ResponseContentType = response.Content?.Headers.ContentType?.MediaType;
            return logMetadata;
        }

        /// <summary>
        /// Reads the log setting for the API log
        /// </summary>
        /// <param name="logMetadata">Log settings</param>
        async Task<bool> SendToLog(LogMetadata logMetadata)
        {
            bool logEnabled = false;
            bool.TryParse(IniFileController.GetInstance().Read("logUX_SD_Logs") ?? ConfigurationManager.AppSettings["logUX_SD_Logs"], out logEnabled);
            return true;

        }
    }
}
