/*
 * Reads the saved provider choice and its connection settings through the IniFileController
 * singleton, builds the matching parameter object, and passes it to the SQLite or SQL Server
 * verifier. That verifier's response is returned unchanged. A provider value that cannot be
 * parsed, or that parses to a value with no case here, yields a NotFound response instead, which
 * callers treat as no working stored configuration.
 */
using System.Net;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Enums;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.DataProvider.Forms.UserControls;
using VelvaTo.SQLite.Models;
using VelvaTo.SQLServer.Models;

namespace VelvaTo.DataProvider
{
    public static class LocalConfigVerifier
    {
        /// <summary>
        /// Verify the local configuration saved (in the INI file)
        /// </summary>
        public static SmartResponse Verify(string appName)
        {
            var iniFileController = IniFileController.GetInstance();

            // Enum.TryParse is case-sensitive and also accepts numeric text, so "SQLite" parses
            // but "sqlite" fails, and a number such as "7" can parse to a value with no matching
            // case and fall to the default branch.
            bool valid = System.Enum.TryParse(iniFileController.Read("DatabaseType"), out Enums.DatabaseTypeUniversal databaseType);
            if (!valid)
            {
                return new SmartResponse { Status = HttpStatusCode.NotFound };
            }

            switch (databaseType)
            {
                case Enums.DatabaseTypeUniversal.SQLite:

                    var pathToDatabaseSQLite = iniFileController.Read("PathToDatabase");
                    return ConfigSQLite.VerifyCore(appName,
                        new SQLite.Models.ConfigParameters
                        {
                            DatabaseType = Enums.DatabaseTypeUniversal.SQLite,
                            PathToDatabase = pathToDatabaseSQLite
                        });

                case Enums.DatabaseTypeUniversal.SQLServer:

                    var serverSQLServer = iniFileController.Read("Server");
                    var databaseSQLServer = iniFileController.Read("Database");
                    // A missing or unparsable value such as "yes" makes valid false, so "valid &
                    // useWindowsAuth" below gives false and the Username and Password are what get
                    // passed on; "True" or "true" gives true.
                    valid = bool.TryParse(iniFileController.Read("UseWindowsAuth"), out bool useWindowsAuth);
                    var usernameSQLServer = iniFileController.Read("Username");
                    var passwordSQLServer = iniFileController.Read("Password");

                    return ConfigSQLServer.VerifyCore(appName,
                        new SQLServer.Models.ConfigParameters
                        {
                            DatabaseType = Enums.DatabaseTypeUniversal.SQLServer,
                            Server = serverSQLServer,
                            Database = databaseSQLServer,
                            UseWindowsAuth = valid & useWindowsAuth,
                            Username = usernameSQLServer,
                            Password = passwordSQLServer,
                            AutoCreateDatabase = false
                        });
                default:
                    return new SmartResponse { Status = HttpStatusCode.NotFound };
            }
        }
    }
}
