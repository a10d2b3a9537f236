namespace VelvaTo.Core.Enums
{
    public class Enums
    {
        /// <summary>
        /// The database an app works on. The name is what the INI file keeps (DatabaseType).
        /// </summary>
        public enum DatabaseTypeUniversal
        {
            SQLite,
            SQLServer,
            MSSQL,
            SQLite_ENCRYPTED,
            MYSQL
        }

        public enum SaftTypeEnum
        {
            FaturaçaoT
        }

        public enum TransmissionStatusEnum
        {
            TransmissionStatusT
        }
    }
}
