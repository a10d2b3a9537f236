/*
 * Records entity changes for syncing. AddLog builds one record from the caller's values plus fixed
 * defaults. It then either inserts that record as a row in the EntityLog table through the app's
 * DTO, or, when offline, writes it as JSON to the app's logger. GetCurrentMethod separately
 * reports the name of the method that called it.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace JaldaZo.FenviNex.Sage.Utilities
{
    public class SyncLogsUtility
    {

        /// <summary>
        /// Supplies the DTO and Logger that AddLog writes through; if null, AddLog records nothing.
        /// </summary>
        private readonly VelvaTo.Core.Interfaces.ISmartApp _smartApp;

        public SyncLogsUtility(VelvaTo.Core.Interfaces.ISmartApp smartApp)
        {
            _smartApp = smartApp;
        }

        public void AddLog(string entity, string entityID, string key2, string value, bool offline)
        {
            if (_smartApp != null)
            {
                // Key1 is always the literal "Key1", and WorkstationID, SessionID and UserAlt are
                // always 1, so only four values vary between records; the same object feeds both
                // the SQL parameters and the JSON line.
                var model = new
                {
                    Entity = entity,
                    EntityID = entityID,
                    Key1 = "Key1",
                    Key2 = key2,
                    Value= value,
                    WorkstationID = 1,
                    SessionID = 1,
                    UserAlt = 1
                };


                if(!offline)
                {
                    // Status is the literal 0 rather than a parameter, so every inserted row
                    // starts at 0.
                    var statement = @"INSERT INTO EntityLog
	                                        (
	                                        [Entity]
	                                        ,[EntityID]
	                                        ,[Key1]
	                                        ,[Key2]
	                                        ,[Value]
	                                        ,[Status]
	                                        ,[WorkstationID]
	                                        ,[SessionID]
			                                ,[UserAlt]
	                                        )  
                                    VALUES (
                                            @pentity
                                            ,@pentityID
                                            ,@pkey1
                                            ,@pkey2
                                            ,@pvalue
                                            ,0
                                            ,@pworkstationID
                                            ,@psessionID
                                            ,@puserAlt                                      
                                        );";

                    // Each placeholder in the statement needs its matching parameter name here.
                    IDataParameter[] parameters = new IDataParameter[]{
                        _smartApp.DTO.CreateParameter("@pentity", model.Entity, DbType.String),
                        _smartApp.DTO.CreateParameter("@pentityID", model.EntityID, DbType.String),
                        _smartApp.DTO.CreateParameter("@pkey1", model.Key1, DbType.String),
                        _smartApp.DTO.CreateParameter("@pkey2", model.Key2, DbType.String),
                        _smartApp.DTO.CreateParameter("@pvalue", model.Value, DbType.String),
                        _smartApp.DTO.CreateParameter("@pworkstationID", model.WorkstationID, DbType.Int32),
                        _smartApp.DTO.CreateParameter("@psessionID", model.SessionID, DbType.Int32),
                        _smartApp.DTO.CreateParameter("@puserAlt", model.UserAlt, DbType.Int32),
                      };

                    _smartApp.DTO.ExecuteCommandCommandWithAffectedRows(statement, 15, parameters);
                }
                else
                {
                    // Offline records go only to the log and never reach EntityLog.
                    _smartApp.Logger.Info(JsonConvert.SerializeObject(model));
                }
                
                
            }
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 1 is its caller; e.g.
        /// called from AddLog it returns "AddLog".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethod()
        {
            StackTrace st = new StackTrace();
            StackFrame sf = st.GetFrame(1);

            return sf.GetMethod().Name;
        }

    }
}
