using IcsManagerLibrary;
using NETCONLib;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace VelvaTo.SQLite.Controllers
{
    public class IcsController
    {
        private ISmartApp SmartApp;

        public IcsController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        /// <summary>
        /// Get the list of interfaces with IPv4
        /// </summary>
        /// <returns>The list of interfaces</returns>
        public List<NetworkInterface> GetAllIPv4Interfaces()
        {
            var result = IcsManager.GetAllIPv4Interfaces();

            if (result is null)
                return null;
            return result.OrderBy(nic => nic.Name).ToList();
        }

        /// <summary>
        /// Reset the internet connection sharing
        /// </summary>
        /// <param name="connectionToShareId">The interface to share the internet connection</param>
        /// <param name="connectionToShareUseId">The interface to give access to the internet connection</param>
        /// <returns>The result of the operation</returns>
        public SmartResponse Reset(string connectionToShareId, string connectionToShareUseId)
        {
            SmartResponse result = new SmartResponse
            {
                Status = HttpStatusCode.OK
            };

            try
            {
                IcsManager.ShareConnection(null, null);

                INetConnection connectionInternet = null;
                INetConnection connectionLAN = null;

                connectionInternet = IcsManager.GetConnectionById(connectionToShareId);
                connectionLAN = IcsManager.GetConnectionById(connectionToShareUseId);

                IcsManager.ShareConnection(connectionInternet, connectionLAN);
            }
            catch (System.Exception ex)
            {
                string message = $"IcsController.Reset Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.";
                result.Status = HttpStatusCode.InternalServerError;
                result.Data = message;
                SmartApp.Logger.Error(message);
            }

            return result;
        }
    }
}
