using VelvaTo.Core.Models;

namespace VelvaTo.SQLite.Models
{
    public class ConfigParameters : VelvaTo.Core.Models.ConfigParameters
    {
        /// <summary>
        /// Path To repository.db file 
        /// </summary>
        public string PathToDatabase { get; set; }

    }
}
