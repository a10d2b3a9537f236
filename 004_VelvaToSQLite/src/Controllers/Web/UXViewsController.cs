/*
 * Serves read-only HTTP access to views. GET UXViews finds the first controller in
 * SmartApp.SageControllers.UXViews whose EntityName equals the lowercased ViewName and returns its
 * Get result filtered by WhereClause. Success data is sent as a List<object> and other statuses as
 * the JToken payload. An unknown view gets 404 with the same localized not-found text the table
 * endpoint uses.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Interfaces.API;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using VelvaTo.SQLite.Interfaces;
using VelvaTo.Core.Localization;

namespace VelvaTo.SQLite.Controllers.Web
{
	public class UXViewsController : ApiController, IUXViewsController
	{
		private readonly Interfaces.ISmartApp SmartApp;
		private string InfoControllerNotFoundProvidedName = Global.InfoControllerNotFoundProvidedTableName;

		public UXViewsController()
		{
			SmartApp = Shared.SmartApp;
		}

		public UXViewsController(Interfaces.ISmartApp smartApp)
		{
			SmartApp = smartApp;
		}

		/// <summary>
		/// Gets a matching ViewName from a UX_TablesAndViews record and the returns the UX view controller
		/// </summary>
		[HttpGet]
		[Route("UXViews")]
		public HttpResponseMessage Get(string ViewName, string WhereClause = "")
		{			
			HttpResponseMessage result = null;

			// ViewName must not be null, and because it is lowercased, only controllers with
			// lowercase EntityName values can match.
			var controller = SmartApp.SageControllers.UXViews.FirstOrDefault(c => c.EntityName == ViewName.ToLower());

			if (controller != null)
			{
				var smartResponse = controller.Get(WhereClause);

				if (smartResponse.Status == HttpStatusCode.OK)
				{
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
	}
}
