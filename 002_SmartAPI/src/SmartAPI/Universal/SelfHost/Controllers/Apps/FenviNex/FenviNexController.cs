/*
 * Exposes HTTP routes to list, save and delete provider profiles and to run transactions and
 * period actions against one profile. Profiles are read through
 * ProviderHelper.ReadProfilesDataBase(false), and lookups match a profile when either its ID or
 * its ProfileName equals the given text. GetProfiles, PerformTransaction, Period and GetProfile
 * use the helper field, while SaveProfile and DeleteProfile build their own helper over
 * Shared.SmartApp. Outcomes map to status codes: 400 for missing or unusable input, 404 when no
 * profile matches, 500 for exceptions or a failed save or delete, and 200 otherwise.
 */
using Newtonsoft.Json.Linq;
using JaldaZo.FenviNex.Sage.Enums;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Localization;
using JaldaZo.FenviNex.Sage.Models;
using VelvaTo.Core.Interfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;

namespace SmartAPI.Universal.SelfHost.Controllers.Apps.FenviNex
{
    public class FenviNexController : ApiController
    {
        /// <summary>
        /// Built once per controller instance and shared by every action except SaveProfile and
        /// DeleteProfile.
        /// </summary>
        readonly ProviderHelper providerHelper;

        /// <summary>
        /// Reads Shared.SmartApp at construction, so it only gets a usable app after Program.Config
        /// has assigned it; before that the helper receives null.
        /// </summary>
        public FenviNexController()
        {
            providerHelper = new ProviderHelper(Shared.SmartApp);
        }

        /// <summary>
        /// Lets the ISmartApp be supplied directly instead of being taken from Shared.
        /// </summary>
        public FenviNexController(ISmartApp smartApp)
        {
            providerHelper = new ProviderHelper(smartApp);
        }

        /// <summary>
        /// Gets a list of profiles for a given provider
        /// </summary>
        [HttpGet, Route("FenviNex/GetProfiles")]
        [ResponseType(typeof(ProfileContainer))]
        public HttpResponseMessage GetProfiles(Enums.Provider Provider = Enums.Provider.NoneOrFail)
        {
            // If ReadProfilesDataBase succeeds but the filtering below throws, the 500 reply
            // carries the unfiltered container; if the read itself throws, it carries null.
            ProfileContainer response = null;

            try
            {
                response = providerHelper.ReadProfilesDataBase(false);
                // A null database leaves response null, which is still returned with 200.
                if (response != null)
                {
                    // Rebuilds the container holding only Profiles: with Provider omitted it
                    // defaults to NoneOrFail and every profile is kept; with a concrete provider
                    // only profiles whose ProviderID equals it remain.
                    response = new ProfileContainer()
                    {
                        Profiles = response.Profiles.FindAll(p => Provider == Enums.Provider.NoneOrFail || p.ProviderID == Provider)
                    };
                }

            }
            catch (Exception)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, response);
            }
            return Request.CreateResponse(HttpStatusCode.OK, response);
        }

        /// <summary>
        /// Saves a profile for a given provider
        /// </summary>
        [HttpPost, Route("FenviNex/SaveProfile")]
        [ResponseType(typeof(IProviderSettings))]
        public HttpResponseMessage SaveProfile(Enums.Provider Provider, [FromBody] JObject Body)
        {
            // A concrete provider is needed because DeserializeSettings picks the settings type
            // from it.
            if (Provider == Enums.Provider.NoneOrFail)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "Provider is required");
            }

            if (Body == null)
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "JSON body required");
            }

            try
            {
                // Convert JObject to JSON string, then deserialize into correct settings class
                string sJson = Body.ToString();
                // A null result, meaning the JSON did not fit the provider's settings, becomes
                // 400.
                var transactionProvider = ProviderHelper.DeserializeSettings(Provider, sJson);

                if (transactionProvider == null)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Invalid settings JSON");
                }

                // ProfileName is the key the profile is saved under, so an empty name is refused.
                if (string.IsNullOrEmpty(transactionProvider.ProfileName))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, "Profile name is required");
                }

                // This local hides the field and always uses Shared.SmartApp, even when the
                // controller was built with an injected ISmartApp.
                ProviderHelper providerHelper = new ProviderHelper(Shared.SmartApp);

                bool success = providerHelper.SaveProvider(transactionProvider, transactionProvider.ProfileName, false);

                if (!success)
                {
                    return Request.CreateResponse(HttpStatusCode.InternalServerError, "Could not save profile");
                }

                // The reply echoes the deserialized settings object rather than reading it back.
                return Request.CreateResponse(HttpStatusCode.OK, transactionProvider);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Deletes a provider profile
        /// </summary>
        [HttpDelete, Route("FenviNex/DeleteProfile")]
        public HttpResponseMessage DeleteProfile(string ProfileIdOrName)
        {
            // Whitespace-only names are treated the same as missing ones.
            if (string.IsNullOrWhiteSpace(ProfileIdOrName))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, "Profile name is required");
            }

            try
            {
                // Checks existence by ID or name first, so an unknown profile yields 404 without
                // DeleteProvider being called.
                if (GetProfile(ProfileIdOrName) == null)
                {
                    return Request.CreateResponse(
                        HttpStatusCode.NotFound,
                        new PerformTransactionResult()
                        {
                            Success = false,
                            Message = Global.ProfileNotFound
                        });
                }

                // Same hiding of the field as in SaveProfile.
                ProviderHelper providerHelper = new ProviderHelper(Shared.SmartApp);

                bool success = providerHelper.DeleteProvider(ProfileIdOrName, false);

                if (!success)
                {
                    return Request.CreateResponse(HttpStatusCode.InternalServerError, "Could not delete profile");
                }

                // The message repeats the identifier exactly as the caller sent it.
                return Request.CreateResponse(HttpStatusCode.OK, "Profile '" + ProfileIdOrName + "' deleted successfully");
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Perform transaction with a particular provider profile
        /// </summary>
        [HttpPost, Route("FenviNex/PerformTransaction")]
        [ResponseType(typeof(PerformTransactionResult))]
        public HttpResponseMessage PerformTransaction([FromBody] Models.PerformTransactionRequest request)
        {
            PerformTransactionResult response = null;
            // Nothing assigns profilesData, so the 500 reply from the catch has a null body.
            ProfileContainer profilesData = null;
            try
            {
                // A null database short-circuits through ?. to a null match and thus 404; a null
                // Profiles list throws and ends as 500.
                var matchingProvider = providerHelper.ReadProfilesDataBase(false)?.Profiles.Find(p =>
                    p.ID == request.ProfileID || p.ProfileName == request.ProfileID
                    );

                if (matchingProvider == null)
                {
                    return Request.CreateResponse(
                        HttpStatusCode.NotFound, 
                        new PerformTransactionResult()
                        {
                            Success = false,
                            Message = Global.ProfileNotFound
                        });
                }
                // CashFlow Plus, the default, is sent as "OUT"; Minus or any other value is sent
                // as "IN", together with the amount, the matched profile, CustomData and Printer.
                response = providerHelper.PerformTransaction(request.CashFlow == Models.PerformTransactionRequestCashFlow.Plus ? "OUT" : "IN", request.TransactionAmount, matchingProvider, request.CustomData, request.Printer, string.Empty, false);
            }
            catch (Exception)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, profilesData);
            }
            return Request.CreateResponse(HttpStatusCode.OK, response);
        }

        /// <summary>
        /// Performs a provider period action with a particular provider profile
        /// </summary>
        [HttpPost, Route("FenviNex/Period")]
        [ResponseType(typeof(PerformTransactionResult))]
        public HttpResponseMessage Period(string ProfileIdOrName, Enums.TpaPeriodState TpaPeriodState = Enums.TpaPeriodState.NoneOrFail,
            string Printer = "")
        {
            PerformTransactionResult response = null;
            ProfileContainer profilesData = null;
            try
            {
                // Same ID-or-name existence check as DeleteProfile.
                if (GetProfile(ProfileIdOrName) == null)
                {
                    return Request.CreateResponse(
                        HttpStatusCode.NotFound,
                        new PerformTransactionResult()
                        {
                            Success = false,
                            Message = Global.ProfileNotFound
                        });
                }

                // The caller's identifier is passed on as given, not the matched profile's ID.
                Task<Tuple<bool, string>> periodTask = providerHelper.PerformPeriod(TpaPeriodState, ProfileIdOrName, false, string.Empty, string.Empty, Printer);
                // Blocks the request thread until the period action finishes; a fault inside the
                // task surfaces here as an exception and becomes 500.
                periodTask.Wait();
                Tuple<bool, string> periodResult = periodTask.Result;
                // The tuple's flag and text become Success and Message, and the reply is 200 even
                // when the flag is false.
                response = new PerformTransactionResult()
                {
                    Success = periodResult.Item1,
                    Message = periodResult.Item2
                };
            }
            catch (Exception)
            {
                return Request.CreateResponse(HttpStatusCode.InternalServerError, profilesData);
            }
            return Request.CreateResponse(HttpStatusCode.OK, response);
        }


        /// <summary>
        /// Gets profile info
        /// </summary>
        private IProviderSettings GetProfile(string ProfileIdOrName)
        {
            // Returns the first profile whose ID or name equals the argument, or null when the
            // database is null or nothing matches.
            return providerHelper.ReadProfilesDataBase(false)?.Profiles.Find(p =>
                p.ID == ProfileIdOrName || p.ProfileName == ProfileIdOrName
            );
        }
    }
}
