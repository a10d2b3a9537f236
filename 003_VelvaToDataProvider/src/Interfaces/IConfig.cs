/*
 * Implemented by each provider's user control in the Config dialog: GetParameters reads the
 * provider's ConfigParameters from the control's fields, and Verify checks them against the
 * database for the given app.
 */
using System;
using System.Net;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;

namespace VelvaTo.DataProvider.Interfaces
{
    public interface IConfig
    {
        /// <summary>
        /// Verify the parameters; on success Data holds the ready ISmartApp
        /// </summary>
        SmartResponse Verify(string appName, ConfigParameters parameters);

        /// <summary>
        /// Get the parameters entered in the control
        /// </summary>
        ConfigParameters GetParameters();
    }

    internal static class ConfigVerification
    {
        /// <summary>
        /// Create a provider's app and check its database (createAndCheck); never throws. On success
        /// Data holds the app, otherwise the status and message of the failed check
        /// </summary>
        internal static SmartResponse VerifyApp(Func<Tuple<object, SmartResponse>> createAndCheck)
        {
            try
            {
                var result = createAndCheck();
                var response = result.Item2;
                if (response?.Status != HttpStatusCode.OK)
                {
                    return new SmartResponse
                    {
                        Status = response?.Status ?? HttpStatusCode.InternalServerError,
                        Message = response?.Data?.ToString()
                    };
                }

                return new SmartResponse
                {
                    Status = HttpStatusCode.OK,
                    Data = result.Item1,
                    Message = response.Data?.ToString()
                };
            }
            catch (Exception ex)
            {
                return new SmartResponse
                {
                    Status = HttpStatusCode.InternalServerError,
                    Message = ex.Message
                };
            }
        }
    }
}
