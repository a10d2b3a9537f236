/*
 * Runs a caller-supplied query only if it passes the select-statement check, and wraps the outcome
 * in a SmartResponse. It also offers SQL helpers that run through the injected ISmartApp. PostV2
 * validates with SQLUtility.IsValidSelectStatement before anything reaches SmartApp.DTO.
 * Exceptions are logged and become a failed response instead of propagating.
 * ExecuteSqlCommandWithLastID appends an identity lookup to the given statement and returns the
 * new key as an int.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Data;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLServer.Utilities;
using VelvaTo.Core.Interfaces;

namespace VelvaTo.SQLServer.Controllers.Sage
{
    public class QueryController
    {
        private ISmartApp SmartApp;
        /// <summary>
        /// Label passed to PostForbidden and PostFailed, so both responses name the "Query" entity.
        /// </summary>
        string Entity { get => "Query"; }

        public QueryController(ISmartApp smartApp)
        {
            SmartApp = smartApp;
        }

        public SmartResponse PostV2(QueryModel Obj)
        {
            SmartResponse smartResponse = new SmartResponse();
            try
            {
                if (SQLUtility.IsValidSelectStatement(Obj.Query))
                {
                    // JToken.FromObject builds a separate token tree from the table, so the result
                    // survives the table's disposal at the end of the using block.
                    using (DataTable response = SmartApp.DTO.GetDataTable(Obj.Query))
                    {
                        smartResponse = smartResponse.OkWithoutSerializer(JToken.FromObject(response));
                    }
                }
                else
                {
                    // The rejected query text is logged at Info level, and the forbidden response
                    // carries an empty message.
                    SmartApp.Logger.Info($"QueryController->PostV2. Query: {Obj.Query}");
                    smartResponse = smartResponse.PostForbidden(Entity, "");
                }
            }
            catch (Exception error)
            {
                // Catches failures from validation, the database call and the conversion alike;
                // only error.Message goes back to the caller, while the inner message and stack
                // trace stay in the log.
                SmartApp.Logger.Error($"Error: {error.Message}. InnerException: {(error.InnerException != null ? error.InnerException.Message : string.Empty)}. StackTrace: {error.StackTrace}");
                smartResponse = smartResponse.PostFailed(Entity, error.Message);
            }

            return smartResponse;
        }

        public DataTable DynamicSqlQueryV2(string sql, int connectionTimeout = 15, params object[] parameters)
        {
            return new SQLUtility(SmartApp).GetDataTable(sql, connectionTimeout, parameters);
        }
        internal int ExecuteSqlCommandWithAffectedRows(string sql, int connectionTimeout = 15, params object[] parameters)
        {
            return SmartApp.DTO.ExecuteCommandCommandWithAffectedRows(sql);
        }
        internal int ExecuteSqlCommandWithLastID(string sql, int connectionTimeout = 15, params object[] parameters)
        {
            // Joining with ";" sends the statement and SCOPE_IDENTITY as one batch, which
            // SCOPE_IDENTITY needs to see the identity generated in the same scope, e.g. "INSERT
            // INTO T (A) VALUES (1);SELECT SCOPE_IDENTITY();".
            var lastInsertedId = new SQLUtility(SmartApp).ExecuteCommandScalar(string.Join(";", new[] { sql, "SELECT SCOPE_IDENTITY();" }), null);
            // SCOPE_IDENTITY yields NULL (DBNull) when the batch inserted no identity row, and
            // that case maps to 0; Convert.ToInt32 throws OverflowException for identities above
            // 2,147,483,647.
            if (lastInsertedId == null || lastInsertedId == DBNull.Value) return 0;
            return Convert.ToInt32(lastInsertedId);
        }
    }
}
