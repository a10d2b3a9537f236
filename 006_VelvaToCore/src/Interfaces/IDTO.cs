using System.Data;

namespace VelvaTo.Core.Interfaces
{
    /// <summary>
    /// The database access of a provider. Every call opens its own connection with the app's connection string.
    /// </summary>
    public interface IDTO
    {
        void ExecuteCommand(string command, int connectionTimeout = 15);
        int ExecuteCommandCommandWithAffectedRows(string command, int connectionTimeout = 15, params IDataParameter[] parameters);
        DataTable GetDataTable(string command, int connectionTimeout = 15, params object[] parameters);
        IDbDataParameter CreateParameter(string name, object value, DbType type);
        object ExecuteScalar(string command, int connectionTimeout = 15, params object[] parameters);
        string GetISOCurrencyCode(string currencyID);
    }
}
