/*
 * Runs read queries and raw SQL commands against the SQLite store through the ISmartApp given at
 * construction, and is not itself an ApiController, so it returns SmartResponse objects or plain
 * values. PostV2 checks the text with SQLUtility.IsValidSelectStatement, runs accepted text
 * through DynamicSqlQueryV2 and wraps the rows as a JToken. The two internal helpers run write
 * commands: one returns an affected-row count and the other a new row id.
 */
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Data;
using System.Net.Http;
using System.Web.Http;

using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Interfaces.API;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.CustomAttributes;
using VelvaTo.SQLite.Utilities;
using ISmartApp = VelvaTo.Core.Interfaces.ISmartApp;

namespace VelvaTo.SQLite.Controllers.Sage
{
	public class QueryController
	{
		private ISmartApp SmartApp;

		/// <summary>
		/// Fixed label passed to PostForbidden and PostFailed so that those responses name this
		/// resource.
		/// </summary>
		private string Entity
		{
			get
			{
				return "Query";
			}
		}

		public QueryController(ISmartApp smartApp)
		{
			SmartApp = smartApp;
		}
		
		/// <summary>
		/// http://localhost:8080/api/v2/Query
		/// </summary>
		public SmartResponse PostV2(QueryModel Obj)
		{
			var smartResponse = new SmartResponse();
			try
			{
				// Only text accepted as a SELECT is executed; anything else is logged at Info
				// level and answered as forbidden with an empty message.
				if (SQLUtility.IsValidSelectStatement(Obj.Query))
				{
					using (var dataTable = DynamicSqlQueryV2(Obj.Query))
					{
						// JToken.FromObject turns the table into JSON, one object per row, before
						// the using block disposes the table.
						smartResponse = smartResponse.OkWithoutSerializer(JToken.FromObject(dataTable));
					}
				}
				else
				{
					SmartApp.Logger.Info("QueryController->PostV2. Query: " + Obj.Query);

					smartResponse = smartResponse.PostForbidden(Entity, "");
				}
			}
			catch (Exception ex)
			{
				SmartApp.Logger.Error("Error: " + ex.Message + ". InnerException: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace);
				smartResponse = smartResponse.PostFailed(Entity, ex.Message);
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
			// The last_insert_rowid() query is appended to the same command text, so the scalar
			// read back is the row id from this insert. A null scalar yields 0, and
			// Convert.ToInt32 throws OverflowException for ids above int.MaxValue.
			var scalar = new SQLUtility(SmartApp).ExecuteCommandScalar(sql + ";SELECT last_insert_rowid();", null);
			var newID = 0;

			if (scalar != null)
			{
				newID = Convert.ToInt32(scalar);	
			}

			return newID;
		}
	}
}
