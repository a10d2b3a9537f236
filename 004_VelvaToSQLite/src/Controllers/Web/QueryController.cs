/*
 * Serves POST Query over HTTP. The query text is checked by SQLUtility.IsValidSelectStatement,
 * accepted SELECTs run through SQLUtility.GetDataTable, and the outcome is wrapped in a
 * SmartResponse whose status and data become the HTTP response. Rejected text is logged and
 * answered as forbidden; exceptions are logged with their inner message and stack trace and
 * answered as failed.
 */
using Newtonsoft.Json.Linq;
using Swashbuckle.Swagger.Annotations;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Web.Http;

using VelvaTo.Core.Interfaces.API;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.CustomAttributes;
using VelvaTo.SQLite.Utilities;

namespace VelvaTo.SQLite.Controllers.Web
{
	[DisplayName("Query")]
	public class QueryController : ApiController, IQueryController
	{
		private readonly ISmartApp SmartApp;

		public QueryController()
		{
			SmartApp = Shared.SmartApp;
		}

		public QueryController(ISmartApp smartApp)
		{
			SmartApp = smartApp;
		}

		/// <summary>
		/// http://localhost:8080/api/v2/Query	
		/// </summary>
		[HttpPost]
		[ValidateJson]
		[Route("Query")]
		public HttpResponseMessage V2Post([FromBody] QueryModel Obj)
		{
			var smartResponse = new SmartResponse();
			try
			{
				if (SQLUtility.IsValidSelectStatement(Obj.Query))
				{	
					using (var dataTable = new SQLUtility(SmartApp).GetDataTable(Obj.Query))
					{
						smartResponse = smartResponse.OkWithoutSerializer(dataTable);
					}
				}
				else
				{
					SmartApp.Logger.Info("QueryController->PostV2. Query: " + Obj.Query);

					smartResponse = smartResponse.PostForbidden("Query", "");
				}
			}
			catch(Exception ex)
			{
				SmartApp.Logger.Error("Error: " + ex.Message + ". InnerException: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty) + ". StackTrace: " + ex.StackTrace);
				smartResponse = smartResponse.PostFailed("Query", ex.Message);
			}

			// SmartResponse.Data is cast to JToken for the body, so each branch above must leave a
			// JToken or null in Data, or the cast throws InvalidCastException.
			return Request.CreateResponse(smartResponse.Status, (JToken)smartResponse.Data);
		}
	}
}
