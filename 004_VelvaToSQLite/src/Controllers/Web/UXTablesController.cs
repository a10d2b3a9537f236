/*
 * Routes generic HTTP create, read, update and delete requests on the UXTables endpoint to
 * per-table controllers held in SmartApp.SageControllers.UXTables. Each action picks the first
 * controller whose EntityName equals the lowercased tableName, delegates to its Get, Post, Patch
 * or Delete, and copies the returned SmartResponse status and data into the HTTP response. With no
 * match, the action answers 404 with a localized message. Post and Patch first convert the body
 * into the controller's own Type, so each table controller defines the shape of its entity.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Swashbuckle;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;

using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Interfaces.API;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.CustomAttributes;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.Core.Localization;

namespace VelvaTo.SQLite.Controllers.Web
{
	public class UXTablesController : ApiController, IUXTablesController
	{
		private readonly Interfaces.ISmartApp SmartApp;
		/// <summary>
		/// Localized 404 text, read from Global each time a controller instance is created.
		/// </summary>
		private string InfoControllerNotFoundProvidedName = Global.InfoControllerNotFoundProvidedTableName;

		public UXTablesController()
		{
			SmartApp = Shared.SmartApp;
		}

		public UXTablesController(Interfaces.ISmartApp smartApp)
		{
			SmartApp = smartApp;
		}

		/// <summary>
		/// Gets a matching tableName from a UX_TablesAndViews record and then returns the entire view data set
		/// http://localhost:8080/api/v2/UXTables?tableName=sdi_location
		/// </summary>
		[HttpGet]
		[ResponseType(typeof(List<object>))]
		[Route("UXTables")]
		public HttpResponseMessage Get(string tableName, string WhereClause = "")
		{
			HttpResponseMessage result = null;

			// The lookup compares EntityName with the lowercased tableName, so only controllers
			// registered under lowercase names can match. A null tableName throws
			// NullReferenceException before the lookup runs.
			var controller = SmartApp.SageControllers.UXTables.FirstOrDefault(c => c.EntityName == tableName.ToLower());

			if (controller != null)
			{
				var smartResponse = controller.Get(WhereClause);

				if (smartResponse.Status == HttpStatusCode.OK)
				{
					// On success, Get's data is cast to List<object>; any other status carries a
					// JToken error payload instead.
					result = Request.CreateResponse(smartResponse.Status, (List<object>)smartResponse.Data);	
				}
				else
				{					
					result = Request.CreateResponse(smartResponse.Status, (JToken)smartResponse.Data);
				}			
			}
			else
			{				
				result = Request.CreateResponse(HttpStatusCode.NotFound, InfoControllerNotFoundProvidedName);
			}

			return result;
		}

		/// <summary>
		/// http://localhost:8080/api/v2/UXTables?tableName=sdi_location
		/// </summary>
		[HttpPost]
		[ValidateJson]
		[ResponseType(typeof(object))]
		[Route("UXTables")]
		public HttpResponseMessage Post(string tableName, object entity)
		{
			HttpResponseMessage result = null;

			var controller = SmartApp.SageControllers.UXTables.FirstOrDefault(c => c.EntityName == tableName.ToLower());

			if (controller != null)
			{				
				// For a JSON body, ToString() gives its JSON text, which is deserialized into
				// controller.Type so the table controller receives a typed entity. For example,
				// tableName=sdi_location selects the controller whose EntityName is sdi_location
				// and uses its model type.
				var smartResponse = controller.Post(JsonConvert.DeserializeObject(entity.ToString(), controller.Type));

				if (smartResponse.Status == HttpStatusCode.OK)
				{
					result = Request.CreateResponse(smartResponse.Status, smartResponse.Data);
				}
				else
				{					
					result = Request.CreateResponse(smartResponse.Status, (JToken)smartResponse.Data);
				}
			}
			else
			{				
				result = Request.CreateResponse(HttpStatusCode.NotFound, InfoControllerNotFoundProvidedName);
			}

			return result;
		}

		/// <summary>
		/// Update a record in a table
		/// http://localhost:8080/api/v2/UXTables
		/// </summary>
		[HttpPatch]
		[ValidateJson]
		[ResponseType(typeof(object))]
		[Route("UXTables")]
		public HttpResponseMessage Patch(string tableName, object entity)
		{
			HttpResponseMessage result = null;

			var controller = SmartApp.SageControllers.UXTables.FirstOrDefault(c => c.EntityName == tableName.ToLower());

			if (controller != null)
			{
				// Follows the same lookup and body conversion as Post; only the delegated call
				// differs.
				var smartResponse = controller.Patch(JsonConvert.DeserializeObject(entity.ToString(), controller.Type));

				if (smartResponse.Status == HttpStatusCode.OK)
				{
					result = Request.CreateResponse(smartResponse.Status, smartResponse.Data);
				}
				else
				{					
					result = Request.CreateResponse(smartResponse.Status, (JToken)smartResponse.Data);
				}
			}
			else
			{				
				result = Request.CreateResponse(HttpStatusCode.NotFound, InfoControllerNotFoundProvidedName);
			}

			return result;
		}
		
		/// <summary>
		/// http://localhost:8080/api/v2/UXTables?ID=3
		/// </summary>
		[HttpDelete]
		[ValidateJson]
		[Route("UXTables/{ID}")]
		public HttpResponseMessage Delete(string tableName, long ID)
		{
			HttpResponseMessage result = null;

			var controller = SmartApp.SageControllers.UXTables.FirstOrDefault(c => c.EntityName == tableName.ToLower());

			if (controller != null)
			{
				// ID comes from the route segment and tableName from the query string, as in
				// DELETE UXTables/3?tableName=sdi_location.
				var smartResponse = controller.Delete(ID);

				if (smartResponse.Status == HttpStatusCode.OK)
				{									
					// A successful delete returns an empty string body rather than the
					// controller's data.
					result = Request.CreateResponse(smartResponse.Status, "");
				}
				else
				{					
					result = Request.CreateResponse(smartResponse.Status, (JToken)smartResponse.Data);
				}
			}
			else
			{				
				result = Request.CreateResponse(HttpStatusCode.NotFound, InfoControllerNotFoundProvidedName);
			}

			return result;
		}
	}
}
