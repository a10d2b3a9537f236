/*
 * Handles paged reads of the UX_SD_Logs table for one app. GetList returns a failed SmartResponse
 * for every pageNumber. The response carries the table name and an empty message, or the exception
 * message if building it throws.
 */
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Interfaces;
using System;

namespace VelvaTo.SQLite.Controllers
{
    public class LogsController
    {
        private ISmartApp SmartApp;

        private static string Entity => "UX_SD_Logs";

        public LogsController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public SmartResponse GetList(int pageNumber)
        {
            try
            {
                return new SmartResponse().GetFailed(Entity, string.Empty);
            }
            catch (Exception exc)
            {
                return new SmartResponse().GetFailed(Entity, exc.Message);
            }
        }
    }
}
