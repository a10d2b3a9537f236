using VelvaTo.Core.Models;
using static VelvaTo.Core.Enums.Enums;

namespace VelvaTo.SQLServer.Models
{
    public class ConfigParameters : VelvaTo.Core.Models.ConfigParameters
    {
        /// <summary>
        /// SQL Server name (host, host\instance or host,port)
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Database name
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Use Windows authentication instead of Username and Password
        /// </summary>
        public bool UseWindowsAuth { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Create the database when it does not exist
        /// </summary>
        public bool AutoCreateDatabase { get; set; }

        public ConfigParameters()
        {
            DatabaseType = DatabaseTypeUniversal.SQLServer;
        }
    }
}
